/*
 * The board rules and searches that the jobs rest on, on small boards made here.
 */
using System.Linq;
using NUnit.Framework;

namespace uloha.Tests
{
    [TestFixture]
    public class RuleTests
    {
        /// <summary>
        /// A game on a board whose top rows are given and whose other cells are '.'.
        /// </summary>
        static Hra Board(Pozice misto, params string[] rows)
        {
            Hra h = new Hra();
            h.policka = new char[Hra.len, Hra.len];
            for (int y = 0; y < Hra.len; y++)
                for (int x = 0; x < Hra.len; x++)
                    h.policka[x, y] = y < rows.Length && x < rows[y].Length ? rows[y][x] : '.';
            h.misto = misto;
            return h;
        }

        static Pozice At(int x, int y, char facing)
        {
            Pozice p = new Pozice(x, y);
            p.orientace = facing;
            return p;
        }

        static void AreSame(Pozice expected, Pozice actual)
        {
            // Positions are compared with Rovna; the message uses Pozice's own text form.
            Assert.IsTrue(expected.Rovna(actual), "expected " + expected + ", was " + actual);
        }

        [Test]
        public void TurnsAndSteps()
        {
            Hra h = Board(At(5, 5, 'N'));
            AreSame(At(5, 5, 'L'), h.udelej(h.misto, 'L'));
            AreSame(At(5, 5, 'R'), h.udelej(h.misto, 'R'));
            AreSame(At(5, 5, 'N'), h.udelej(h.misto, 'N'));
            AreSame(At(5, 5, 'N'), h.udelej(h.misto, 'D'));
            // Facing 'N', forward lowers y: digits step that many cells forward and 'Z' one back,
            // while 'L', 'R', 'N' and 'D' only set the facing, 'D' leaving 'N' unchanged here.
            AreSame(At(5, 6, 'N'), h.udelej(h.misto, 'Z'));
            AreSame(At(5, 4, 'N'), h.udelej(h.misto, '1'));
            AreSame(At(5, 3, 'N'), h.udelej(h.misto, '2'));
            AreSame(At(5, 2, 'N'), h.udelej(h.misto, '3'));
            // Facing 'R', forward raises x and 'Z' lowers it.
            AreSame(At(6, 5, 'R'), h.udelej(At(5, 5, 'R'), '1'));
            AreSame(At(4, 5, 'R'), h.udelej(At(5, 5, 'R'), 'Z'));
        }

        [Test]
        public void EdgeAndWallFailTheMoveAndTheFailureLasts()
        {
            Hra h = Board(At(5, 5, 'N'),
                "",
                "",
                "",
                ".....#");
            // The wall is at (5,3): two steps from (5,5) enter it, and so does one step back from
            // (5,2).
            Assert.IsTrue(h.udelej(h.misto, '2').JeVubec());
            Assert.IsTrue(h.udelej(At(5, 2, 'N'), 'Z').JeVubec());
            Assert.IsTrue(h.udelej(At(0, 1, 'N'), '2').JeVubec());
            // One step right from column 19 is expected to leave the board.
            Assert.IsTrue(h.udelej(At(19, 0, 'R'), '1').JeVubec());
            // The first '2' already fails, and the failure must last through the remaining moves.
            Assert.IsTrue(h.vyjdi("2L1R1".ToCharArray()).JeVubec());
        }

        [Test]
        public void CrateBlocksTheStepWithoutFailingIt()
        {
            Hra h = Board(At(5, 5, 'N'),
                "",
                "",
                "",
                ".....X");
            // The crate is at (5,3): three steps stop on (5,4) without failing, and a step back
            // from (5,2) leaves the position unchanged.
            AreSame(At(5, 4, 'N'), h.udelej(h.misto, '3'));
            AreSame(At(5, 2, 'N'), h.udelej(At(5, 2, 'N'), 'Z'));
        }

        [Test]
        public void ArrowPushesOnceUnlessACrateIsThere()
        {
            Hra h = Board(At(5, 5, 'N'),
                "",
                "<.#<",
                "",
                "....v<>X",
                ".....>");
            // An arrow acts only on the cell where a move ends: '1' ends on the '>' at (5,4) and
            // goes to (6,4), while '2' passes it and ends on the '<' at (5,3), going to (4,3)
            // without the 'v' there pushing again.
            AreSame(At(6, 4, 'N'), h.udelej(h.misto, '1'));
            AreSame(At(4, 3, 'N'), h.udelej(h.misto, '2'));
            // The '>' at (6,3) would push onto the crate at (7,3), so the position stays (6,3).
            AreSame(At(6, 3, 'N'), h.udelej(At(6, 4, 'N'), '1'));
            // Pushed from (0,1) off the left edge, and from (3,1) into the '#' at (2,1): both
            // moves fail.
            Assert.IsTrue(h.udelej(At(1, 1, 'L'), '1').JeVubec());
            Assert.IsTrue(h.udelej(At(4, 1, 'L'), '1').JeVubec());
        }

        [Test]
        public void TreasureStopsAllMovement()
        {
            Hra h = Board(At(5, 5, 'N'),
                "",
                "",
                "",
                ".....$");
            AreSame(At(5, 3, 'N'), h.udelej(h.misto, '3'));
            // On the treasure at (5,3), steps no longer move, though the turn to 'L' still sets
            // the facing.
            AreSame(At(5, 3, 'L'), h.vyjdi("3L1Z2".ToCharArray()));
        }

        [Test]
        public void MovesMayBeUsedAsOftenAsTheHandOffersThem()
        {
            Hra h = Board(At(5, 5, 'N'));
            // The hand holds '1' and '2' twice each and every other letter once.
            h.pohyby = "LR1122Z3N".ToCharArray();
            Assert.IsTrue(h.jde("2L21R".ToCharArray()));
            Assert.IsTrue(h.jde("R12L2".ToCharArray()));
            // Three '2's exceed the two in the hand, and 'D' is not in it at all.
            Assert.IsFalse(h.jde("222LR".ToCharArray()));
            Assert.IsFalse(h.jde("DLR12".ToCharArray()));
        }

        [Test]
        public void PathFindReachesTheTargetWithTheHandOrFindsNothing()
        {
            Hra h = Board(At(5, 5, 'N'));
            h.pohyby = "LR1122Z3N".ToCharArray();
            // From (5,5) facing 'N', the path must use exactly five moves of the hand and end at
            // (7,2) facing 'R'.
            char[] path = h.PathFind(At(7, 2, 'R')).ToArray();
            Assert.AreEqual(5, path.Length);
            Assert.IsTrue(h.jde(path));
            AreSame(At(7, 2, 'R'), h.vyjdi(path));

            Assert.IsEmpty(h.PathFind(At(5, 5, 'D')));
        }

        [Test]
        public void SearchDistancesToTheTreasure()
        {
            Hra h = Board(At(5, 8, 'N'),
                "",
                "",
                ".....$");
            // Each minimum is read only after its own recalculation from the current position; the
            // treasure lies six cells ahead.
            h.rekalkulace(h.misto);
            Assert.AreEqual(3, h.minimum_vc()); // 3, 2, 1: no letter twice in a group of five
            h.rekalkulace2(h.misto);
            Assert.AreEqual(6, h.minimum_vc2());

            h = Board(At(5, 5, 'N'),
                "",
                "",
                "",
                "",
                "",
                "",
                "....#X#",
                ".....$");
            h.rekalkulace2(h.misto);
            Assert.AreEqual(6, h.minimum_vc2());

            h = Board(At(5, 5, 'N'),
                "$#",
                "#");
            h.rekalkulace(h.misto);
            // The treasure at (0,0) is walled in by '#' on both neighbours, and 99999 is the value
            // expected when no route reaches it.
            Assert.AreEqual(99999, h.minimum_vc());
        }
    }
}
