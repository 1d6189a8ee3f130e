/*
 * Holds one game's client-side state and drives it. Load fetches the board, position and offered
 * moves from the server and raises HraZmenena. Start and the timer then alternate between choosing
 * five moves and sending them with Preposli, whose reply reloads the whole state. udelej and its
 * helpers simulate the board rules so vyjdi can predict where a sequence ends, and jde checks a
 * sequence against the offered moves. AI scores every legal five-move choice by search distance to
 * the treasure and falls back to AI2's grid distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Net;
using System.Diagnostics;
namespace uloha
{
    /// <summary>
    /// Zero-based column x and row y plus a facing letter; the value with both coordinates at -1
    /// marks a failed move.
    /// </summary>
    public struct Pozice
    {
        public int x, y;
        public char orientace;
        public override string ToString()
        {
            return x + " " + y + " " + orientace;
        }
        /// <summary>
        /// The marker's facing is the default char, so Rovna matches it only against markers built
        /// here.
        /// </summary>
        public static Pozice Vubec()
        {
            Pozice p = new Pozice();
            p.x = p.y = -1;
            return p;
        }
        public bool Rovna(Pozice c) { return x == c.x && y == c.y && orientace == c.orientace; }
        public bool JeVubec() { return x < 0 && y < 0; }
        public Pozice(int a, int b) { x = a; y = b; orientace = 'N'; }
    }
    public delegate void VypadaStejne(Pozice misto);
    public delegate void Zmeneno();
    public class Hra
    {
        /// <summary>
        /// The board is 20 by 20 cells, and each round offers nine move letters.
        /// </summary>
        public const int len = 20, ppoh = 9;
        public long id;
        /// <summary>
        /// Indexed [x, y]: Load stores character x of board line y at [x, y].
        /// </summary>
        public char[,] policka;
        public char[] pohyby;
        /// <summary>
        /// Load resets this to empty; the AI fills it with five moves.
        /// </summary>
        public List<char> navoleno;
        public Pozice misto;
        public bool ai;
        /// <summary>
        /// Load, AI and AI2 raise it after changing state.
        /// </summary>
        public event Zmeneno HraZmenena;
        public static string adresa = "localhost:8000";

        #region Ziskani pozice
        /// <summary>
        /// Expects an id line, 20 board lines, a line "x y facing" with 1-based coordinates, and a
        /// line of at least nine move letters.
        /// </summary>
        public void Load(string request)
        {
            WebRequest wreq = WebRequest.Create("http://" + adresa + "/" + request);
            StreamReader sr = new StreamReader(wreq.GetResponse().GetResponseStream());
            string s = sr.ReadLine();//ID
            // A first line that is not a number is shown as a message: the game stops, listeners
            // are notified and the board is left as it was.
            try
            {

                id = long.Parse(s);
            }
            catch (Exception)
            {
                sr.Close();
                started = false;
                if (AITimer != null)
                    AITimer.Stop();
                if (HraZmenena != null)
                    HraZmenena();
                MessageBox.Show(s);
                return;
            }
            policka = new char[len, len];
            for (int i = 0; i < len; i++)
            {
                s = sr.ReadLine();
                for (int j = 0; j < len; j++)
                {
                    policka[j, i] = s[j];
                }
            }
            s = sr.ReadLine();
            string[] souradnice = s.Split(' ');
            // Converted to zero-based, so "1 1 N" becomes (0, 0) facing 'N'.
            misto.x = int.Parse(souradnice[0]) - 1;
            misto.y = int.Parse(souradnice[1]) - 1;
            misto.orientace = char.Parse(souradnice[2]);
            pohyby = new char[ppoh];
            string q = sr.ReadLine();
            sr.Close();
            for (int i = 0; i < ppoh; i++)
                pohyby[i] = q[i];
            Trace.WriteLine("pozice = " + misto.x + " " + misto.y);
            navoleno = new List<char>();
            if (HraZmenena != null)
                HraZmenena();
        }
        #endregion
        #region orientacni efekty
        /// <summary>
        /// Clockwise turn N, R, D, L; vpred treats 'N' as y-1, 'R' as x+1, 'D' as y+1 and 'L' as
        /// x-1. Any other letter throws.
        /// </summary>
        public static char vpravo(char c)
        {
            switch (c)
            {
                case 'L':
                    return 'N';
                case 'N':
                    return 'R';
                case 'R':
                    return 'D';
                case 'D':
                    return 'L';
            }
            throw new Exception();
        }
        public static char vlevo(char c)
        {
            switch (c)
            {
                case 'L':
                    return 'D';
                case 'N':
                    return 'L';
                case 'R':
                    return 'N';
                case 'D':
                    return 'R';
            }
            throw new Exception();
        }
        /// <summary>
        /// One step forward. Leaving the board or entering '#' fails the move; for example (3,0)
        /// facing 'N' reaches y -1 and fails.
        /// </summary>
        public Pozice vpred(Pozice c)
        {
            if (c.Rovna(Pozice.Vubec()))
                return Pozice.Vubec();
            Pozice pz;
            pz.x = c.x; pz.y = c.y; pz.orientace = c.orientace;
            switch (pz.orientace)
            {
                case 'L':
                    pz.x--;
                    break;
                case 'R':
                    pz.x++;
                    break;
                case 'N':
                    pz.y--;
                    break;
                case 'D':
                    pz.y++;
                    break;
                case 'M':
                    break;
            }
            if (pz.x < 0 || pz.y < 0 || pz.x == len || pz.y == len || policka[pz.x, pz.y] == '#')
                return Pozice.Vubec();
            // On '$' the player stays put, so reaching the treasure ends all further movement; an
            // 'X' ahead blocks the step without failing it.
            if (policka[c.x, c.y] == '$' || policka[pz.x, pz.y] == 'X')
                return c;
            return pz;
        }
        /// <summary>
        /// Same rules as vpred, one step against the facing; the facing is kept.
        /// </summary>
        public Pozice vzad(Pozice c)
        {
            if (c.Rovna(Pozice.Vubec()))
                return Pozice.Vubec();
            Pozice pz;
            pz.x = c.x; pz.y = c.y; pz.orientace = c.orientace;
            switch (pz.orientace)
            {
                case 'L':
                    pz.x++;
                    break;
                case 'R':
                    pz.x--;
                    break;
                case 'N':
                    pz.y++;
                    break;
                case 'D':
                    pz.y--;
                    break;
            }
            if (pz.x < 0 || pz.y < 0 || pz.x == len || pz.y == len || policka[pz.x, pz.y] == '#')
                return Pozice.Vubec();
            if (policka[c.x, c.y] == '$' || policka[pz.x, pz.y] == 'X')
                return c;
            return pz;
        }
        /// <summary>
        /// Applies one move letter, then the floor effect of the end cell. 'L'/'R' turn, 'Z' steps
        /// back and '1' to '3' step forward that many times; other letters, such as 'N' and 'D',
        /// only trigger the floor effect. A failed step keeps failing, because vpred returns the
        /// marker for the marker.
        /// </summary>
        public Pozice udelej(Pozice p, char c)
        {
            if (p.Rovna(Pozice.Vubec()))
                return Pozice.Vubec();

            switch (c)
            {
                case 'L':
                    p.orientace = vlevo(p.orientace);
                    break;
                case 'R':
                    p.orientace = vpravo(p.orientace);
                    break;
                case 'Z':
                    p = vzad(p);
                    break;
                case '1':
                    p = vpred(p);
                    break;
                case '2':
                    p = vpred(vpred(p));
                    break;
                case '3':
                    p = vpred(vpred(vpred(p)));
                    break;
            }
            if (p.Rovna(Pozice.Vubec()))
                return Pozice.Vubec();
            Pozice pz;
            pz.x = p.x; pz.y = p.y; pz.orientace = p.orientace;
            // An arrow cell pushes the player one cell its way; for example ending on '>' at (4,2)
            // gives (5,2), unless (5,2) is 'X'. A push off the board or onto '#' fails the move.
            switch (policka[p.x, p.y])
            {
                case '^':
                    pz.y--;
                    break;
                case 'v':
                    pz.y++;
                    break;
                case '<':
                    pz.x--;
                    break;
                case '>':
                    pz.x++;
                    break;
                case '=':
                    break;
            }
            if (pz.x < 0 || pz.y < 0 || pz.x >= len || pz.y >= len)
                return Pozice.Vubec();
            if (pz.x >= 0 && pz.y >= 0 && pz.x < len && pz.y < len && policka[pz.x, pz.y] != 'X')
                p = pz;
            if (policka[p.x, p.y] == '#')
                return Pozice.Vubec();
            return p;
        }
        /// <summary>
        /// Replays a sequence from the current position; once a move fails, every later one returns
        /// the marker, so any failure makes the whole result the marker.
        /// </summary>
        public Pozice vyjdi(char[] navoleno)
        {
            Pozice pz;
            pz.x = misto.x; pz.y = misto.y; pz.orientace = misto.orientace;
            foreach (char c in navoleno)
            {
                pz = udelej(pz, c);
            }
            return pz;
        }
        public Pozice najdikonec()
        {
            return vyjdi(navoleno.ToArray());
        }
        #endregion
        public bool started = false;
        public Timer AITimer = null;
        /// <summary>
        /// Stops the old timer before loading, so two timers never drive one game; a new one-second
        /// Windows Forms timer is created only when ai is set.
        /// </summary>
        public void Start()
        {
            started = true;
            if (AITimer != null)
                AITimer.Stop();
            aiWorking = false;
            Load("start");
            if (ai)
            {
                AITimer = new Timer();
                AITimer.Tick += new EventHandler(AITimer_Tick);
                AITimer.Interval = 1000;
                AITimer.Start();
            }
        }
        int tik = 0;
        /// <summary>
        /// Set when the AI has chosen moves and cleared when they are sent or a new game starts, so
        /// no new choice is computed before the last one is sent.
        /// </summary>
        bool aiWorking = false;
        private void AITimer_Tick(object sender, EventArgs e)
        {

            // After a load, an even tick with no moves runs AI; the next odd tick does nothing,
            // and the following even tick sends. Later rounds alternate between computing and
            // sending. AI runs on the UI thread, so the window stalls while it searches.
            if (tik % 2 == 0 && navoleno.Count > 0)
            {
                aiWorking = false;
                Preposli();
            }
            else if (!aiWorking)
            {
                aiWorking = true;
                AI();
            }
            tik = (tik + 1) % 2;
        }
        /// <summary>
        /// Moves L,1,2,R,Z with id 7 give "kolo?id=7&amp;pohyby=L12RZ"; the reply has the start
        /// reply's form and replaces the whole state.
        /// </summary>
        public void Preposli()
        {
            string q = "";
            foreach (char c in navoleno)
                q += c;
            string rq = "kolo?id=" + id + "&pohyby=" + q;
            Trace.WriteLine(rq);
            Load(rq);
        }
        /// <summary>
        /// Shows the facing letter where the player stands, otherwise the board character.
        /// </summary>
        public char xmisto(int x, int y)
        {
            if (x == misto.x && y == misto.y)
                return misto.orientace;
            return policka[x, y];
        }
        #region Vic hledani
        /// <summary>
        /// Search state for rekalkulace: a position plus which pf letters its path has used in the
        /// current group of five.
        /// </summary>
        struct PoziceA
        {
            public Pozice P;
            public bool[] brano;
        }
        private int najdi(char x)
        {
            for (int i = 0; i < pf.Length; i++)
                if (pf[i] == x)
                    return i;
            throw new Exception();
        }
        /// <summary>
        /// The eight letters tried by the searches; this order sets the digit values in PathFind
        /// and MoznePohyby and the slots of brano.
        /// </summary>
        char[] pf = { 'L', 'R', 'N', 'D', 'Z', '1', '2', '3' };
        /// <summary>
        /// True when x uses each letter no more often than pohyby offers it; for example one
        /// offered '2' against two in x counts -1 and fails. Order does not matter. A letter
        /// outside pf throws in najdi.
        /// </summary>
        public bool jde(char[] x)
        {
            int[] poc = new int[pf.Length];
            foreach (char c in pohyby)
                poc[najdi(c)]++;
            foreach (char c in x)
                poc[najdi(c)]--;
            foreach (int k in poc)
                if (k < 0)
                    return false;
            return true;
        }
        /// <summary>
        /// Tries all 8^5 = 32768 sequences in index order and returns the first allowed one ending
        /// on p's cell and facing, or an empty list.
        /// </summary>
        public List<char> PathFind(Pozice p)
        {
            char[] tahy = new char[5];
            List<char> cesta = new List<char>();
            for (int i = 0; i < Math.Pow(pf.Length, 5); i++)
            {
                int g = pf.Length;
                for (int k = 0; k < 5; k++)
                {
                    // Digit k of i in base 8, least significant first: i = 9 gives 1,1,0,0,0, i.e.
                    // R R L L L.
                    int um = (i % g) / (g / pf.Length);
                    g *= pf.Length;
                    tahy[k] = pf[um];
                }
                if (jde(tahy))
                {
                    Pozice konec = vyjdi(tahy);
                    string q = "";
                    foreach (char c in tahy)
                        q += c;
                    if (!konec.Rovna(Pozice.Vubec())) Trace.WriteLine(q + "=>" + konec);
                    if (konec.x == p.x && konec.y == p.y && konec.orientace == p.orientace)
                    {
                        foreach (char y in tahy)
                            cesta.Add(y);
                        break;
                    }
                }
            }
            return cesta;
        }
        /// <summary>
        /// Every allowed five-move sequence that does not fail, in index order; the same letters in
        /// another order are a separate entry.
        /// </summary>
        public List<char[]> MoznePohyby()
        {
            List<char[]> mozne = new List<char[]>();
            char[] tahy = new char[5];
            for (int i = 0; i < Math.Pow(pf.Length, 5); i++)
            {
                int g = pf.Length;
                for (int k = 0; k < 5; k++)
                {
                    int um = (i % g) / (g / pf.Length);
                    g *= pf.Length;
                    tahy[k] = pf[um];
                }
                if (jde(tahy))
                {
                    Pozice konec = vyjdi(tahy);
                    if (!konec.Rovna(Pozice.Vubec()))
                    {
                        mozne.Add(tahy);
                        // The list now holds that array, so decoding continues into a new one;
                        // reusing it would overwrite the stored entry.
                        tahy = new char[5];
                    }
                }
            }
            return mozne;
        }

        #endregion
        #region Ai
        /// <summary>
        /// Fewest moves from the last rekalkulace start, indexed [x, y, cisloSmeru(facing)]; 99999
        /// means unreached.
        /// </summary>
        private int[,,] vzdalenosti;
        public int cisloSmeru(char c)
        {
            switch (c)
            {
                case 'N':
                    return 0;
                case 'D':
                    return 1;
                case 'L':
                    return 2;
                case 'R':
                    return 3;
                default:
                    throw new Exception();
            }
        }
        /// <summary>
        /// Breadth-first search from tgt over cell and facing, one udelej move per step. Each
        /// letter may be used once per group of five along a path; a state keeps the used set of
        /// the first path that gave it its count, since only strictly shorter counts update and
        /// requeue it.
        /// </summary>
        public void rekalkulace(Pozice tgt)
        {
            vzdalenosti = new int[len, len, 4];
            for (int i = 0; i < len; i++)
                for (int j = 0; j < len; j++)
                    for (int k = 0; k < 4; k++)
                        vzdalenosti[i, j, k] = 99999;
            vzdalenosti[tgt.x, tgt.y, cisloSmeru(tgt.orientace)] = 0;
            Queue<PoziceA> q = new Queue<PoziceA>();
            PoziceA p;
            p.P = tgt;
            p.brano = new bool[pf.Length];
            for (int k = 0; k < pf.Length; k++)
                p.brano[k] = false;
            q.Enqueue(p);
            while (q.Count > 0)
            {
                PoziceA g = q.Dequeue();
                Pozice gP = g.P;
                int gp = 0;
                for (int k = 0; k < pf.Length; k++)
                    if (g.brano[k])
                        gp++;
                // After five moves, every letter becomes available again.
                if (gp >= 5)
                {
                    for (int k = 0; k < pf.Length; k++)
                        g.brano[k] = false;
                }
                Pozice[] A = new Pozice[pf.Length];
                for (int j = 0; j < pf.Length; j++)
                    if (!g.brano[j])
                        A[j] = udelej(gP, pf[j]);
                    else A[j] = Pozice.Vubec();
                for (int m = 0; m < A.Length; m++)
                {
                    Pozice z = A[m];
                    if (!z.Rovna(Pozice.Vubec()) && (vzdalenosti[z.x, z.y, cisloSmeru(z.orientace)] > vzdalenosti[gP.x, gP.y, cisloSmeru(gP.orientace)] + 1))
                    {
                        vzdalenosti[z.x, z.y, cisloSmeru(z.orientace)] = vzdalenosti[gP.x, gP.y, cisloSmeru(gP.orientace)] + 1;
                        PoziceA dalsi;
                        dalsi.P = z;
                        dalsi.brano = new bool[pf.Length];
                        for (int i = 0; i < pf.Length; i++)
                            dalsi.brano[i] = g.brano[i] || (i == m);
                        q.Enqueue(dalsi);
                    }
                }
            }
        }

        private int[,] vzdalenosti2;
        /// <summary>
        /// Plain four-neighbour breadth-first search from tgt, blocked by the board edge, '#' and
        /// 'X'; it ignores facing, move letters and arrow cells. With nothing in the way, a cell
        /// three columns and two rows away gets 5.
        /// </summary>
        public void rekalkulace2(Pozice tgt)
        {
            vzdalenosti2 = new int[len, len];
            for (int i = 0; i < len; i++)
                for (int j = 0; j < len; j++)
                    vzdalenosti2[i, j] = 99999;
            vzdalenosti2[tgt.x, tgt.y] = 0;
            Queue<Pozice> q = new Queue<Pozice>();
            q.Enqueue(tgt);
            while (q.Count > 0)
            {
                Pozice p = q.Dequeue();
                Pozice[] sousede = { new Pozice(p.x - 1, p.y), new Pozice(p.x + 1, p.y), new Pozice(p.x, p.y + 1), new Pozice(p.x, p.y - 1) };
                for (int i = 0; i < sousede.Length; i++)
                {
                    if (sousede[i].x < 0 || sousede[i].y < 0 || sousede[i].x >= len || sousede[i].y >= len || policka[sousede[i].x, sousede[i].y] == '#' || policka[sousede[i].x, sousede[i].y] == 'X')
                        sousede[i] = Pozice.Vubec();
                }
                for (int i = 0; i < sousede.Length; i++)
                {
                    Pozice x = sousede[i];
                    if (!x.JeVubec() && vzdalenosti2[x.x, x.y] > vzdalenosti2[p.x, p.y] + 1)
                    {
                        vzdalenosti2[x.x, x.y] = vzdalenosti2[p.x, p.y] + 1;
                        q.Enqueue(x);
                    }
                }
            }
        }
        /// <summary>
        /// First '$' found scanning by column, then row; throws if the board has none.
        /// </summary>
        private Pozice poklad()
        {
            for (int x = 0; x < len; x++)
                for (int y = 0; y < len; y++)
                    if (policka[x, y] == '$')
                        return new Pozice(x, y);
            throw new Exception();
        }
        /// <summary>
        /// Best count over the four facings at the treasure, or 99999 if it is unreachable.
        /// </summary>
        public int minimum_vc()
        {
            int k = 99999;
            for (int i = 0; i < 4; i++)
                if (vzdalenosti[poklad().x, poklad().y, i] < k)
                    k = vzdalenosti[poklad().x, poklad().y, i];
            return k;
        }
        public int minimum_vc2()
        {
            return vzdalenosti2[poklad().x, poklad().y];
        }
        /// <summary>
        /// Keeps the earliest sequence that strictly lowers the grid distance to the treasure; if
        /// none does, takes the first five offered moves in order.
        /// </summary>
        public void AI2()
        {
            Trace.WriteLine("resorting to AI2...");
            char[] nejlepsi = null;
            rekalkulace2(misto);
            int initmin = minimum_vc2();
            foreach (char[] tahy in MoznePohyby())
            {
                Pozice konec = vyjdi(tahy);
                rekalkulace2(konec);
                if (initmin > minimum_vc2())
                {
                    nejlepsi = tahy;
                    initmin = minimum_vc2();
                }
            }

            navoleno = new List<char>();
            if (nejlepsi == null)
            {
                for (int i = 0; i < 5; i++)
                    navoleno.Add(pohyby[i]);
                Trace.WriteLine("What the bloody hell?!");
            }
            else
                foreach (char c in nejlepsi)
                    navoleno.Add(c);
            HraZmenena();
        }
        /// <summary>
        /// Runs a full search from each candidate's end, up to 32768 searches, and keeps the
        /// earliest sequence whose end gets strictly closest to the treasure.
        /// </summary>
        public void AI()
        {
            char[] nejlepsi = null;

            rekalkulace(misto);
            int initmin = minimum_vc();
            foreach (char[] tahy in MoznePohyby())
            {
                Pozice konec = vyjdi(tahy);
                rekalkulace(konec);
                if (initmin > minimum_vc())
                {
                    nejlepsi = tahy;
                    initmin = minimum_vc();
                }
            }
            navoleno = new List<char>();
            // With no improvement, including when every count is 99999, AI2 chooses instead.
            if (nejlepsi == null)
            {
                AI2();
                return;
            }
            foreach (char c in nejlepsi)
                navoleno.Add(c);
            HraZmenena();
        }

        #endregion
    }
}
