/*
 * Checks that a lighting listener answers, then sends four frames of a hue fade to both the unit
 * circuits and the DMX channels and switches the lights off. Each frame's six channel values are
 * set between StartBlock and SendBlock so they go out together.
 */
using System;
using System.Drawing;
using System.Threading;
using ZenriVel.DotNetShared;

namespace CommClientExample
{
    /// <summary>
    /// Sends a few frames of a colour fade to the lighting network listener: circuits 1-3 of unit 1
    /// on network 0, and channels 1-3 of DMX universe 1.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            bool failed = false;
            // ConnectionFailure is raised when connecting fails, and the half-second sleep after
            // enabling gives that time to happen before the flag is read.
            CommClient.ConnectionFailure += delegate { failed = true; };
            CommClient.AppIdentity = "CommClientExample";
            CommClient.Enabled = true;
            Thread.Sleep(500);
            if (failed)
            {
                Console.WriteLine("No listener on 127.0.0.1:" + LORRegistry.DMXListenerPort);
                return 1;
            }

            RGBValue rgb = new RGBValue();
            for (int frame = 0; frame < 4; frame++)
            {
                // Hue takes the values 0, 0.1, 0.2 and 0.3 as fractions of the colour circle, and
                // 0 gives red.
                rgb.SetHue(frame / 10.0);
                Color c = rgb.GetColor();
                Console.WriteLine("Frame " + frame + ": " + c.R + "," + c.G + "," + c.B);

                CommClient.StartBlock();
                CommClient.SetChannel(1, 0, 1, 1, c.R);
                CommClient.SetChannel(1, 0, 1, 2, c.G);
                CommClient.SetChannel(1, 0, 1, 3, c.B);
                // The argument pattern 7, 1, 0 addresses DMX universe 1, while 1, 0, 1 above
                // addresses unit 1 on network 0.
                CommClient.SetChannel(7, 1, 0, 1, c.R);
                CommClient.SetChannel(7, 1, 0, 2, c.G);
                CommClient.SetChannel(7, 1, 0, 3, c.B);
                CommClient.SendBlock();
                Thread.Sleep(100);
            }

            // LightsOff is called while the client is still enabled, before it is turned off.
            CommClient.LightsOff();
            CommClient.Enabled = false;
            return 0;
        }
    }
}
