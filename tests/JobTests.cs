/*
 * The jobs as a user runs them: Form1 created and shown as Program does, its address box pointed at
 * the stand-in game server (stubs/), which this fixture starts on a spare port and stops again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;

namespace uloha.Tests
{
    [TestFixture]
    public class JobTests
    {
        Process server;
        int port;
        string[] data;
        Form1 form;
        Hra h;
        HraControl hc;

        [TestFixtureSetUp]
        public void StartServer()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string exe = Path.GetFullPath(Path.Combine(dir, "..", "..", "..", "stubs", "bin", Path.GetFileName(dir.TrimEnd('/')), "server.exe"));
            data = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(exe), "board.txt"));
            port = SparePort();
            server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            server.StandardOutput.ReadLine(); // printed once it listens
        }

        [TestFixtureTearDown]
        public void StopServer()
        {
            server.Kill();
            server.WaitForExit();
        }

        [SetUp]
        public void ShowForm()
        {
            form = new Form1();
            form.Show();
            Application.DoEvents();
            h = form.h;
            hc = (HraControl)form.Controls["hraControl1"];
            form.Controls["textBox1"].Text = "localhost:" + port;
        }

        [TearDown]
        public void CloseForm()
        {
            if (h.AITimer != null)
                h.AITimer.Stop();
            form.Close();
            form.Dispose();
        }

        static int SparePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        T Field<T>(string name)
        {
            return (T)typeof(HraControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hc);
        }

        Button[] MoveButtons()
        {
            return Field<Button[]>("cbs");
        }

        /// <summary>
        /// Five move buttons of the hand, in the order to pick them, whose moves the program's own
        /// check accepts and that do not end on '$'.
        /// </summary>
        int[] ValidPicks()
        {
            int[] picks = new int[5];
            if (!FindPicks(picks, 0))
                Assert.Fail("no five moves of the hand can be played");
            return picks;
        }

        bool FindPicks(int[] picks, int n)
        {
            if (n == 5)
            {
                Pozice p = h.vyjdi(picks.Select(i => h.pohyby[i]).ToArray());
                return !p.JeVubec() && h.policka[p.x, p.y] != '$';
            }
            for (int i = 0; i < Hra.ppoh; i++)
            {
                picks[n] = i;
                if (!picks.Take(n).Contains(i) && FindPicks(picks, n + 1))
                    return true;
            }
            return false;
        }

        void ClickStart()
        {
            ((Button)form.Controls["button1"]).PerformClick();
            Application.DoEvents();
        }

        [Test]
        public void StartShowsTheServersBoardPositionAndHand()
        {
            ClickStart();

            Assert.IsTrue(h.started);
            for (int y = 0; y < Hra.len; y++)
                for (int x = 0; x < Hra.len; x++)
                    Assert.AreEqual(data[y][x], h.policka[x, y]);
            string[] start = data[Hra.len].Split(' ');
            Assert.AreEqual(int.Parse(start[0]) - 1, h.misto.x);
            Assert.AreEqual(int.Parse(start[1]) - 1, h.misto.y);
            Assert.AreEqual(start[2][0], h.misto.orientace);
            Button[] cbs = MoveButtons();
            for (int i = 0; i < Hra.ppoh; i++)
            {
                Assert.AreEqual(h.pohyby[i].ToString(), cbs[i].Text);
                Assert.IsTrue(cbs[i].Enabled);
                Assert.Contains(h.pohyby[i], "LRNDZ123".ToCharArray());
            }
        }

        [Test]
        public void PlayByHandSendsRoundsThatEndWhereThePreviewShowed()
        {
            ClickStart();
            for (int round = 0; round < 2; round++)
            {
                Button[] cbs = MoveButtons();
                int[] picks = ValidPicks();
                foreach (int i in picks.Take(4))
                    cbs[i].PerformClick();
                Pozice end = h.udelej(h.najdikonec(), h.pohyby[picks[4]]);
                cbs[picks[4]].PerformClick();
                Application.DoEvents();

                Assert.IsTrue(h.started);
                Assert.AreEqual(0, h.navoleno.Count);
                Assert.IsTrue(h.misto.Rovna(end), "stand-in sent " + h.misto + ", preview showed " + end);
            }
        }

        [Test]
        public void MoveButtonsCancelAndNavigatorLieInsideTheBoardControl()
        {
            Control[] buttons = MoveButtons().Concat(new[] { hc.Controls["button2"], Field<Button>("bx") }).ToArray();
            foreach (Control b in buttons)
                Assert.IsTrue(hc.ClientRectangle.Contains(b.Bounds), b.Text + " at " + b.Bounds + " outside " + hc.ClientRectangle);
        }

        [Test]
        public void CancelGivesBackAllNineMovesOfTheRound()
        {
            ClickStart();
            Button[] cbs = MoveButtons();
            cbs[0].PerformClick();
            cbs[1].PerformClick();

            Field<Button>("bx").PerformClick();

            Assert.AreEqual(0, h.navoleno.Count);
            for (int i = 0; i < Hra.ppoh; i++)
            {
                Assert.AreEqual(h.pohyby[i].ToString(), cbs[i].Text);
                Assert.IsTrue(cbs[i].Enabled);
            }
            cbs[1].PerformClick();
            Assert.AreEqual(new[] { h.pohyby[1] }, h.navoleno.ToArray());
            Assert.AreEqual("(1: " + h.pohyby[1] + ")", cbs[1].Text);
        }
    }
}
