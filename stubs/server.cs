/*
 * Plain stand-in for the game server, which is no part of this project: a small console program
 * that answers GET /start and GET /kolo?id=ID&pohyby=MOVES on http://localhost:PORT/ (port 8000
 * unless one is given). The board and the start position come from board.txt beside it; each hand
 * is nine letters dealt at random, and the moves are checked and applied with the program's own
 * rules (Hra.jde and Hra.vyjdi, compiled in from src/Hra.cs).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace uloha
{
    static class Server
    {
        static readonly char[] pf = { 'L', 'R', 'N', 'D', 'Z', '1', '2', '3' };
        static readonly Random nahoda = new Random();
        static readonly Dictionary<long, Hra> hry = new Dictionary<long, Hra>();
        static long posledni = 0;
        static string[] data;

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8000;
            data = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "board.txt"));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("Stand-in game server on http://localhost:" + port + "/");
            while (true)
            {
                HttpListenerContext k = listener.GetContext();
                byte[] b = Encoding.UTF8.GetBytes(Odpovez(k.Request));
                k.Response.ContentType = "text/plain";
                k.Response.ContentLength64 = b.Length;
                k.Response.OutputStream.Write(b, 0, b.Length);
                k.Response.Close();
            }
        }

        static string Odpovez(HttpListenerRequest r)
        {
            if (r.Url.AbsolutePath == "/start")
            {
                Hra h = new Hra();
                h.policka = new char[Hra.len, Hra.len];
                for (int y = 0; y < Hra.len; y++)
                    for (int x = 0; x < Hra.len; x++)
                        h.policka[x, y] = data[y][x];
                string[] start = data[Hra.len].Split(' ');
                h.misto = new Pozice(int.Parse(start[0]) - 1, int.Parse(start[1]) - 1);
                h.misto.orientace = start[2][0];
                h.id = ++posledni;
                hry[h.id] = h;
                return Stav(h);
            }
            long id;
            Hra hra;
            if (r.Url.AbsolutePath != "/kolo" || !long.TryParse(r.QueryString["id"], out id) || !hry.TryGetValue(id, out hra))
                return "Neznama hra";
            char[] pohyby = (r.QueryString["pohyby"] ?? "").ToCharArray();
            bool zruky = pohyby.Length == 5;
            foreach (char c in pohyby)
                zruky = zruky && Array.IndexOf(hra.pohyby, c) >= 0;
            if (!zruky || !hra.jde(pohyby))
                return "Neplatne tahy: hrajte pet tahu z nabidky";
            Pozice p = hra.vyjdi(pohyby);
            if (p.JeVubec() || hra.policka[p.x, p.y] == '$')
            {
                hry.Remove(id);
                return p.JeVubec() ? "Tah se nepovedl, konec hry" : "Poklad nalezen, vyhral jste!";
            }
            hra.misto = p;
            return Stav(hra);
        }

        /// <summary>
        /// Deals a new hand and writes the state in the form Hra.Load reads.
        /// </summary>
        static string Stav(Hra h)
        {
            h.pohyby = new char[Hra.ppoh];
            for (int i = 0; i < Hra.ppoh; i++)
                h.pohyby[i] = pf[nahoda.Next(pf.Length)];
            StringBuilder s = new StringBuilder();
            s.Append(h.id).Append('\n');
            for (int y = 0; y < Hra.len; y++)
                s.Append(data[y]).Append('\n');
            s.Append(h.misto.x + 1).Append(' ').Append(h.misto.y + 1).Append(' ').Append(h.misto.orientace).Append('\n');
            return s.Append(h.pohyby).Append('\n').ToString();
        }
    }
}
