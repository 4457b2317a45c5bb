using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using SOLRINIX.Stubs;
using Xunit;
using static SOLRINIX.Tests.StandIn;

namespace SOLRINIX.Tests
{
    /// <summary>
    /// The COM and USB controls over a pseudo-terminal pair that socat makes: the control opens
    /// one end, the stand-in serves the other.
    /// </summary>
    public class SerialTests
    {
        /// <summary>
        /// A path in the temp directory stands in for the COM port, so no real device or rights are
        /// needed.
        /// </summary>
        static readonly string ComPath = Path.Combine(Path.GetTempPath(), "solrinix-COM5");
        /// <summary>
        /// This path sits under /dev/serial/by-id. SerialLine creates its directory if missing and
        /// links the pseudo-terminal there.
        /// </summary>
        const string UsbPath = "/dev/serial/by-id/usb-AD-0811-if00-port0";

        [Fact]
        public void ComControlsAnswerOverTheirLine()
        {
            // The controls must be given in passive, active, chip order to match the kind letters
            // P, A and R. A COM line reports Mode 0.
            ControlsAnswer(ComPath, 0, new ActiveXPCOM(), new ActiveXACOM(), new ActiveXRCOM());
            // The test expects Connect on this path to fail.
            Assert.False(new ActiveXPCOM().Connect("/dev/ttyS0", 9600));
        }

        [Fact]
        public void UsbControlsAnswerOverTheAdapter()
        {
            // A USB line reports Mode 2.
            ControlsAnswer(UsbPath, 2, new ActiveXPUSB(), new ActiveXAUSB(), new ActiveXRUSB());
            // The adapter is gone now.
            Assert.False(new ActiveXPUSB().Connect("AD", 0));
        }

        /// <summary>
        /// The passive, active and chip controls of one line, each against a stand-in of its
        /// kind: the line's Mode, Information, and one command with data.
        /// </summary>
        static void ControlsAnswer(string path, int lineMode, params LantaVex[] controls)
        {
            byte[] data = null;
            for (int i = 0; i < controls.Length; i++)
            {
                string kind = "PAR".Substring(i, 1);
                LantaVex control = controls[i];
                using SerialLine line = new SerialLine(path, kind[0]);
                // Connect is called through dynamic so that the two-argument overload of the
                // derived control is found at run time, since LantaVex's own Connect takes three
                // arguments.
                Assert.True(((dynamic)control).Connect(path, 9600));
                Assert.Equal(lineMode, control.Mode);
                int address = 0;
                string version = "", mode = "";
                Assert.Equal(SUCCESS, control.Information(ref address, ref version, ref mode));
                Assert.Equal(kind, mode);
                switch (kind)
                {
                    case "P":
                        Assert.Equal(OPERATOR, control.pSetConfig(new byte[] { 5 }));
                        Assert.Equal(SUCCESS, control.pGetConfig(ref data));
                        Assert.Equal(5, data[0]);
                        break;
                    case "A":
                        Assert.Equal(SUCCESS, control.aGetCardSingle(ref data));
                        Assert.Equal(Card1, data);
                        break;
                    default:
                        Assert.Equal(OPERATOR, control.rSetConfig(new byte[] { 6 }));
                        Assert.Equal(SUCCESS, control.rGetConfig(ref data));
                        Assert.Equal(6, data[0]);
                        break;
                }
                control.DisConnect();
            }
        }

        /// <summary>
        /// socat's pair: the given path for the control, a temporary one that the stand-in serves.
        /// </summary>
        sealed class SerialLine : IDisposable
        {
            readonly string mPath, mDevice = Path.Combine(Path.GetTempPath(), "solrinix-reader");
            readonly Process mSocat;
            readonly ReaderStandIn mReader;

            public SerialLine(string path, char mode)
            {
                mPath = path;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Removes links left behind by an earlier run before socat creates them again.
                Delete();
                mSocat = Process.Start("socat", $"pty,raw,echo=0,link={path} pty,raw,echo=0,link={mDevice}");
                // Waits for both links to appear, polling up to 100 times at 50 ms, about 5
                // seconds.
                for (int i = 0; i < 100 && !(File.Exists(path) && File.Exists(mDevice)); i++)
                    Thread.Sleep(50);
                mReader = New(mode);
                mReader.ServeSerial(mDevice);
            }

            public void Dispose()
            {
                mReader.Stop();
                mSocat.Kill();
                mSocat.WaitForExit();
                Delete();
            }

            void Delete()
            {
                File.Delete(mPath);
                File.Delete(mDevice);
            }
        }
    }
}
