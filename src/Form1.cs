/*
 * Main window: it builds the game, hands it to the board control, starts a game with the AI
 * checkbox setting and keeps the server address in step with the text box.
 */
using System;
using System.Windows.Forms;

namespace uloha
{
	public partial class Form1 : Form
	{

        public Hra h;
        public Form1()
        {
            InitializeComponent();
            h = new Hra();
            hraControl1.Nastav(h);
            hraControl1.Obnov();
        }
        #region Stuffs
        private void button1_Click(object sender, EventArgs e)
        {
            h.ai = AI.Checked;
            h.Start();

            this.Invalidate();
        }
        private void Form1_Load(object sender, EventArgs e)
        {

        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // Static, so every later request, even in a running game, uses it.
            Hra.adresa=textBox1.Text;
        }

        private void hraControl1_Load(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
