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
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using NUnit.Framework;

namespace uloha.Tests
{
    /// <summary>
    /// Each test drives the real form through clicks, so the server process started once here
    /// answers every /start and /kolo request the form makes during the fixture.
    /// </summary>
    [TestFixture]
    public class JobTests
    {
        Process server;
        int port;
        /// <summary>
        /// Lines of the server's board.txt: the first Hra.len rows are the board cells, the next
        /// line holds the start as "x y orientation" with 1-based x and y.
        /// </summary>
        string[] data;
        Form1 form;
        Hra h;
        HraControl hc;
        Timer closer;
        /// <summary>
        /// Number of other forms the timer has closed since the current test's SetUp.
        /// </summary>
        int closed;

        [TestFixtureSetUp]
        public void StartServer()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // GetFileName on the base directory without its trailing '/' gives the build folder
            // name, so the server is taken from the same configuration; for example, a directory
            // ending tests/bin/Debug/ leads to stubs/bin/Debug/server.exe.
            string exe = Path.GetFullPath(Path.Combine(dir, "..", "..", "..", "stubs", "bin", Path.GetFileName(dir.TrimEnd('/')), "server.exe"));
            // The board is read from beside server.exe, the same file the server loads, so
            // expected cells and start match what it sends.
            data = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(exe), "board.txt"));
            port = SparePort();
            // Standard output is redirected so the fixture can wait for the server's single start
            // line; the quoted path keeps a directory with spaces as one argument.
            server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true });
            server.StandardOutput.ReadLine(); // printed once it listens
        }

        [TestFixtureTearDown]
        public void StopServer()
        {
            // The server loops forever on GetContext, so it has to be killed; WaitForExit makes
            // sure it has ended before the fixture finishes.
            server.Kill();
            server.WaitForExit();
        }

        [SetUp]
        public void ShowForm()
        {
            form = new Form1();
            form.Show();
            // Pending messages from Show are processed before the game object and controls are
            // read.
            Application.DoEvents();
            h = form.h;
            hc = (HraControl)form.Controls["hraControl1"];
            // Only host and port are written; the form's requests are expected to go to whatever
            // this box holds.
            form.Controls["textBox1"].Text = "localhost:" + port;
            // Closes every other window, as a user closes a message box, and counts them.
            closed = 0;
            // A Windows Forms timer ticks only while messages are pumped, here or inside the modal
            // loop of a box the form shows, so a click that opens a box returns once the next tick
            // has closed it.
            closer = new Timer { Interval = 100 };
            closer.Tick += (a, b) =>
            {
                // The forms are copied into a list first because closing one removes it from
                // OpenForms during the loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(o => o != form).ToList())
                {
                    f.Close();
                    closed++;
                }
            };
            closer.Start();
        }

        [TearDown]
        public void CloseForm()
        {
            // The closer is disposed first so nothing more is closed while the form is shut; a
            // running AI timer is stopped so it cannot tick after its form has gone.
            closer.Dispose();
            if (h.AITimer != null)
                h.AITimer.Stop();
            form.Close();
            form.Dispose();
        }

        static int SparePort()
        {
            // Port 0 makes the system choose a free port; the listener is stopped so the server,
            // or nobody in the address-box test, can take it.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int p = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return p;
        }

        T Field<T>(string name)
        {
            // Reads a private instance field of the board control by name; a missing name makes
            // GetField return null and the call throw.
            return (T)typeof(HraControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(hc);
        }

        Button[] MoveButtons()
        {
            // Button i is expected to show the letter h.pohyby[i].
            return Field<Button[]>("cbs");
        }

        /// <summary>
        /// Five move buttons of the hand, in the order to pick them: when valid, moves that the
        /// program's own check accepts and that do not end on '$'; else moves that lead off the board
        /// or into a wall. A hand with no such five is replaced by a new game.
        /// </summary>
        int[] Picks(bool valid)
        {
            int[] picks = new int[5];
            // There is no limit on new games: starting goes on until some hand yields five fitting
            // moves.
            while (!FindPicks(picks, 0, valid))
                ClickStart();
            return picks;
        }

        bool FindPicks(int[] picks, int n, bool valid)
        {
            if (n == 5)
            {
                // The end is found with vyjdi, the same call the server uses, so a valid pick is
                // one the server applies and answers with a new hand, and an invalid one is
                // refused.
                Pozice p = h.vyjdi(picks.Select(i => h.pohyby[i]).ToArray());
                // A valid round must not end on '$', because the server would then end the game
                // instead of dealing a new hand.
                return valid ? !p.JeVubec() && h.policka[p.x, p.y] != '$' : p.JeVubec();
            }
            for (int i = 0; i < Hra.ppoh; i++)
            {
                picks[n] = i;
                // Depth-first over button indices with none used twice, so a letter repeats only
                // as often as the hand holds it; at most 9·8·7·6·5 = 15120 orders are tried.
                if (!picks.Take(n).Contains(i) && FindPicks(picks, n + 1, valid))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Lets the form's message loop and the AI timer run until the condition holds.
        /// </summary>
        void PumpUntil(Func<bool> done)
        {
            Stopwatch w = Stopwatch.StartNew();
            // The 300-second limit stops a hung AI or server from blocking forever; the final
            // assert evaluates the condition once more to report a timeout.
            while (!done() && w.Elapsed.TotalSeconds < 300)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.IsTrue(done(), "timed out");
        }

        void ClickPicks(int[] picks)
        {
            Button[] cbs = MoveButtons();
            foreach (int i in picks)
                cbs[i].PerformClick();
            Application.DoEvents();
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
            // The game keeps 0-based positions, while board.txt holds 1-based ones.
            Assert.AreEqual(int.Parse(start[0]) - 1, h.misto.x);
            Assert.AreEqual(int.Parse(start[1]) - 1, h.misto.y);
            Assert.AreEqual(start[2][0], h.misto.orientace);
            Button[] cbs = MoveButtons();
            for (int i = 0; i < Hra.ppoh; i++)
            {
                Assert.AreEqual(h.pohyby[i].ToString(), cbs[i].Text);
                Assert.IsTrue(cbs[i].Enabled);
            }
        }

        [Test]
        public void PlayByHandSendsRoundsThatEndWhereThePreviewShowed()
        {
            ClickStart();
            for (int round = 0; round < 2; round++)
            {
                int[] picks = Picks(true);
                ClickPicks(picks.Take(4).ToArray());
                // Before the fifth click, the expected end is the end of the four chosen moves
                // plus the fifth letter, worked out by the game itself.
                Pozice end = h.udelej(h.najdikonec(), h.pohyby[picks[4]]);
                ClickPicks(picks.Skip(4).ToArray());

                Assert.IsTrue(h.started);
                // After the fifth click the round must have been sent and answered: the choice is
                // emptied and the position is the server's.
                Assert.AreEqual(0, h.navoleno.Count);
                Assert.IsTrue(h.misto.Rovna(end), "stand-in sent " + h.misto + ", preview showed " + end);
            }
        }

        [Test]
        public void FiveMovesThatCannotBeWalkedAreCheckedAgainOnAnotherClick()
        {
            ClickStart();
            int[] picks = Picks(false);
            ClickPicks(picks);
            // One box is expected for the five moves that cannot be walked.
            Assert.AreEqual(1, closed);

            // Another click must bring the same box again and add nothing, so the chosen moves
            // stay exactly the five letters picked.
            MoveButtons().First(b => b.Enabled).PerformClick();

            Assert.AreEqual(picks.Select(i => h.pohyby[i]).ToArray(), h.navoleno.ToArray());
            Assert.AreEqual(2, closed);
        }

        [Test]
        public void MoveButtonsCancelAndNavigatorLieInsideTheBoardControl()
        {
            // Bounds are in the parent's coordinates, so each button is checked against the board
            // control's own client area.
            Control[] buttons = MoveButtons().Concat(new[] { hc.Controls["button2"], Field<Button>("zrusit") }).ToArray();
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

            Field<Button>("zrusit").PerformClick();

            Assert.AreEqual(0, h.navoleno.Count);
            for (int i = 0; i < Hra.ppoh; i++)
            {
                Assert.AreEqual(h.pohyby[i].ToString(), cbs[i].Text);
                Assert.IsTrue(cbs[i].Enabled);
            }
            cbs[1].PerformClick();
            Assert.AreEqual(new[] { h.pohyby[1] }, h.navoleno.ToArray());
            // A chosen button is expected to show its place in the order and its letter, "(1: X)"
            // for the first.
            Assert.AreEqual("(1: " + h.pohyby[1] + ")", cbs[1].Text);
        }

        [Test]
        public void AddressBoxSendsStartAndRoundsThere()
        {
            Control box = form.Controls["textBox1"];
            box.Text = "localhost:" + SparePort();
            // Nothing listens on a fresh spare port, so the connection fails and the WebException
            // leaves the click.
            Assert.Throws<WebException>(ClickStart);
            box.Text = "localhost:" + port;
            ClickStart();
            Assert.IsTrue(h.started);

            int[] picks = Picks(true);
            box.Text = "localhost:" + SparePort();
            // The round request must also fail, which shows the address is read again for each
            // request rather than kept from start.
            Assert.Throws<WebException>(() => ClickPicks(picks));
        }

        [Test]
        public void NavigatorSendsFiveMovesToTheTarget()
        {
            ClickStart();
            // The target is the end of five valid picks, so five moves of this hand are known to
            // reach it and it is not the treasure.
            Pozice target = h.vyjdi(Picks(true).Select(i => h.pohyby[i]).ToArray());
            ((NumericUpDown)hc.Controls["nx"]).Value = target.x + 1;
            ((NumericUpDown)hc.Controls["ny"]).Value = target.y + 1;
            ((ComboBox)hc.Controls["nor"]).SelectedItem = target.orientace.ToString();
            ((Button)hc.Controls["button2"]).PerformClick();

            Assert.IsTrue(h.started);
            Assert.AreEqual(0, h.navoleno.Count);
            Assert.IsTrue(h.misto.Rovna(target), "stand-in sent " + h.misto + ", target was " + target);
        }

        [Test]
        public void NavigatorLeavesTheGameWhereItWasWhenNoFiveMovesReachTheTarget()
        {
            ClickStart();
            Pozice before = h.misto;
            char[] hand = h.pohyby;
            // The board rows are joined and the first '#' located; its index gives x = index % len
            // and y = index / len, so with rows 20 wide index 45 gives x 5, y 2 and fields 6 and
            // 3.
            int wall = string.Join("", data.Take(Hra.len)).IndexOf('#');
            ((NumericUpDown)hc.Controls["nx"]).Value = wall % Hra.len + 1;
            ((NumericUpDown)hc.Controls["ny"]).Value = wall / Hra.len + 1;

            ((Button)hc.Controls["button2"]).PerformClick();

            Assert.AreEqual(1, closed);
            Assert.IsTrue(h.started);
            Assert.IsTrue(h.misto.Rovna(before));
            // The same array instance shows no round was sent, since the server's answer brings a
            // newly dealt hand.
            Assert.AreSame(hand, h.pohyby);
        }

        [Test]
        public void AiChoosesFiveAllowedMovesAndSendsThem()
        {
            ((CheckBox)form.Controls["AI"]).Checked = true;
            ClickStart();
            PumpUntil(() => h.navoleno.Count == 5);
            char[] hand, chosen;
            Pozice end;
            int starts = 0;
            // Each try starts a new game and waits for the AI's five moves; a try is repeated, at
            // most five times in all, only when the end fails and the choice equals the hand's
            // first five.
            do
            {
                ClickStart(); // a new game, the first while the AI's choice waits to be sent
                hand = h.pohyby;
                PumpUntil(() => h.navoleno.Count == 5);
                chosen = h.navoleno.ToArray();
                end = h.najdikonec();
            }
            // When no five moves bring the treasure nearer, the AI takes the first five of the hand.
            while (end.JeVubec() && chosen.SequenceEqual(hand.Take(5)) && ++starts < 5);
            Assert.IsTrue(h.jde(chosen), new string(chosen) + " not in " + new string(hand));
            Assert.IsFalse(end.JeVubec());

            // A new hand array means the round was sent and answered; no box may appear along the
            // way.
            PumpUntil(() => h.pohyby != hand);
            Assert.AreEqual(0, closed);
            Assert.IsTrue(h.misto.Rovna(end), "stand-in sent " + h.misto + ", moves " + new string(chosen) + " reach " + end);
        }

        [Test]
        public void ServerMessageEndsTheGame()
        {
            ((CheckBox)form.Controls["AI"]).Checked = true;
            ClickStart();
            h.id = 0; // the stand-in numbers its games from 1

            // The AI's round then gets the server's unknown-game message, which must end the game
            // with one box, the AI timer disabled and every move button disabled.
            PumpUntil(() => !h.started);
            Assert.AreEqual(1, closed);
            Assert.IsFalse(h.AITimer.Enabled);
            Assert.IsTrue(MoveButtons().All(b => !b.Enabled));
        }
    }
}
