/*
 * Tests SharedObjectCollection<Prop> with a small subclass that has one property of each kind and
 * counts its Init calls. The first test checks name lookup, unique names, rename, copy and remove,
 * then writes the collection to XML and reads it into a new one, expecting each field, the id and
 * one Init to survive. The second test checks that clashing or unknown names throw and leave the
 * count unchanged.
 */
using System;
using System.Drawing;
using System.IO;
using System.Xml;
using Xunit;
using ZenriVel.DotNetShared;

namespace ZenriVel.Tests
{
    public class Prop : SharedObjectBase
    {
        /// <summary>
        /// Passes an empty id to the base; the test reads the id that Add returns and later finds
        /// the object by it.
        /// </summary>
        public Prop() : base(string.Empty) { }
        public Prop(string id) : base(id) { }

        public int Count { get; set; }
        public double Size { get; set; }
        public bool Lit { get; set; }
        public Color Tint { get; set; }
        public MixType Mix { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Counts Init calls; the tests expect exactly one after CopyName and after loading plus
        /// InitCollection.
        /// </summary>
        public int Inits;

        public override void Init()
        {
            Inits = Inits + 1;
        }
    }

    public class SharedObjectCollectionTests
    {
        private static Prop MakeProp(string name)
        {
            // Sets a known value in every property so the XML round trip can check each one.
            return new Prop { Name = name, Count = 7, Size = 2.5, Lit = true, Tint = Color.FromArgb(255, 10, 20, 30), Mix = MixType.Mix_Overlay, Note = "arch" };
        }

        [Fact]
        public void NamedObjects()
        {
            SharedObjectCollection<Prop> props = new SharedObjectCollection<Prop>();
            string id = props.Add(MakeProp("Star"));
            props.Add(MakeProp("Arch"));

            // Name lookup ignores case: "STAR" finds the same object that the id finds.
            Assert.Same(props.FindById(id), props.FindByName("STAR"));
            Assert.Equal("Star", props.FindByIdOrName("missing", "star").Name);
            // "Star" is taken, so the first free suffixed name is "Star(2)"; "Tree" is free and
            // comes back unchanged.
            Assert.Equal("Star(2)", props.CreateUniqueName("Star"));
            Assert.Equal("Tree", props.CreateUniqueName("Tree"));

            props.Rename("Arch", "Arc");
            Prop copy = props.CopyName("Star", "Star copy");
            Assert.Equal(7, copy.Count);
            Assert.Equal(1, copy.Inits);
            props.RemoveName("Arc");
            Assert.Equal(new[] { "Star", "Star copy" }, props.NameList().ToArray());
            Assert.Equal(2, props.IdList().Count);
            Assert.Equal(2, props.ObjecList().Count);

            string xml;
            using (StringWriter sw = new StringWriter())
            {
                using (XmlWriter writer = XmlWriter.Create(sw))
                {
                    writer.WriteStartElement("Props");
                    props.WriteXml(writer);
                    writer.WriteEndElement();
                }
                xml = sw.ToString();
            }

            SharedObjectCollection<Prop> loaded = new SharedObjectCollection<Prop>();
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                while (reader.Read())
                {
                    // Walks every node and passes each element with the collection's tag to
                    // ReadXmlObject.
                    if (reader.IsStartElement(loaded.XmlTag))
                    {
                        loaded.ReadXmlObject(reader);
                    }
                }
            }
            // Called once after all objects are read; each loaded object should then report one
            // Init.
            loaded.InitCollection();

            Prop star = loaded.FindById(id);
            Assert.Equal("Star", star.Name);
            Assert.Equal(7, star.Count);
            Assert.Equal(2.5, star.Size);
            Assert.True(star.Lit);
            // Compares ARGB values because Color equality also compares whether the color is
            // named.
            Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), star.Tint.ToArgb());
            Assert.Equal(MixType.Mix_Overlay, star.Mix);
            Assert.Equal("arch", star.Note);
            Assert.Equal(1, star.Inits);
            // The copy keeps its own id through the round trip.
            Assert.Equal(copy.id, loaded.FindByName("star copy").id);
        }

        [Fact]
        public void AddRenameCopyAndRemoveClashes()
        {
            SharedObjectCollection<Prop> props = new SharedObjectCollection<Prop>();
            props.Add(MakeProp("Star"));
            props.Add(MakeProp("Arch"));

            Assert.Throws<Exception>(() => props.Add(new Prop()));
            // Duplicate names are rejected regardless of case.
            Assert.Throws<Exception>(() => props.Add(MakeProp("arch")));
            Assert.Throws<Exception>(() => props.Rename("Star", ""));
            Assert.Throws<Exception>(() => props.Rename("Star", "ARCH"));
            // Renaming an object to its own name in another case is also rejected.
            Assert.Throws<Exception>(() => props.Rename("Star", "STAR"));
            Assert.Throws<Exception>(() => props.Rename("Nothing", "Tree"));
            Assert.Throws<Exception>(() => props.CopyName("Nothing", "Tree"));
            Assert.Throws<Exception>(() => props.CopyName("Star", "Arch"));
            Assert.Throws<Exception>(() => props.RemoveName("Nothing"));
            Assert.Equal(2, props.Count);
            Assert.Null(props.FindById(null));
            props.Add(MakeProp("Star(2)"));
            // With "Star(2)" taken, the next free name is "Star(3)".
            Assert.Equal("Star(3)", props.CreateUniqueName("Star"));
        }
    }
}
