using System;
using System.Collections.Generic;
using ZenriVel.PixelEditor.Core;

namespace ZenriVel.PixelEditor.Effects
{
    /// <summary>
    /// The effect generator: keeps one object per effect, so an effect's settings stay while
    /// another is current, and the palette buffer the effects take their colours from.
    /// </summary>
    public class rgbEffectsClass
    {
        private readonly Dictionary<string, rgbEffectBase> m_effects = new Dictionary<string, rgbEffectBase>();
        private PaletteClass m_buffer = new PaletteClass();

        /// <summary>
        /// Raised when another palette buffer is assigned.
        /// </summary>
        public event EventHandler BufferChanged;

        public rgbEffectsClass()
        {
            m_effects.Add("none", new rgbEffectNone());
            m_effects.Add("Color Wash", new rgbEffectColorWash());
            StartEffect("none", 0, 0);
        }

        public static string[] GetEffectNames()
        {
            return new string[] { "none", "Color Wash" };
        }

        public string CurrentEffectName { get; private set; }

        public rgbEffectBase CurrentEffectObj { get; private set; }

        public PaletteClass buffer
        {
            get
            {
                return m_buffer;
            }
            set
            {
                m_buffer = value;
                EventHandler handler = BufferChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Makes the named effect current; start and end give the span it covers, which no effect
        /// here reads.
        /// </summary>
        public void StartEffect(string effectName, int start, int end)
        {
            CurrentEffectObj = m_effects[effectName];
            CurrentEffectName = effectName;
        }
    }
}
