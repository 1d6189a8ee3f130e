/*
 * A WinForms user control that draws the board of a bound Hra and lets the player pick moves or
 * ask for a route to a target cell. Nastav binds the game and subscribes to HraZmenena; each
 * change runs Obnov and a repaint on the UI thread. The move buttons collect up to five move
 * characters into h.navoleno. Once five are chosen, kliknuto checks the result of najdikonec and
 * calls Preposli if it passes. The paint handler reads the board through xmisto, then previews the
 * chosen moves with udelej. Nastav must run before any button is used, since h is null until then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace uloha
{
  public class HraControl : UserControl
  {
      /// <summary>
      /// Set only by Nastav and null before it; every handler except the paint handler dereferences
      /// it without a check.
      /// </summary>
      Hra h;
      /// <summary>
      /// One button per entry of h.pohyby; while unpicked, the button text is exactly that move
      /// character.
      /// </summary>
      Button[] cbs;
      /// <summary>
      /// Marks the buttons already picked in the current selection so that none is added twice;
      /// Obnov resets it.
      /// </summary>
      bool[] aktivni;
      Button zrusit;
      NumericUpDown ny;
      NumericUpDown nx;
      Button button2;
      ComboBox nor;
      Label label1;

        private System.ComponentModel.IContainer components = null;

        public HraControl()
        {
            InitializeComponent();

            cbs = new Button[Hra.ppoh];
            aktivni = new bool[Hra.ppoh];
            for (int i = 0; i < Hra.ppoh; i++)
            {
                aktivni[i] = false;
                cbs[i] = new Button();
                // Buttons sit in a row along the bottom edge, 40 px apart, so button 3 starts at x
                // = 120; Height is already 488 from InitializeComponent, which puts the row at y =
                // 468.
                cbs[i].Location = new Point(i * 40, Height - 20);
                cbs[i].Size = new Size(40, 20);
                // Copies the index so each lambda captures its own value; capturing the loop
                // variable i would give every handler the same variable.
                int pomoc = i;
                cbs[i].Click += (a, b) => kliknuto(pomoc);
                Controls.Add(cbs[i]);
                cbs[i].Show();

            }

            zrusit = new Button();
            // Right-aligned using the designer width of 477, so x = 377.
            zrusit.Location = new Point(Width - 100, Height - 20);
            zrusit.Size = new Size(100, 20);
            zrusit.Text = "Zrušit tah";
            zrusit.Enabled = false;
            zrusit.Click += new EventHandler(zrusit_Click);
            Controls.Add(zrusit);
            zrusit.Show();

            // Must follow InitializeComponent, which creates nor and fills its items; index 0
            // selects "N".
            nor.SelectedIndex = 0;

        }

        private void zrusit_Click(object sender, EventArgs e)
        {
            // Clears the chosen moves and gives back all nine move buttons of the round.
            h.navoleno = new List<char>();
            // Obnov clears aktivni and restores each button text from h.pohyby, which removes the
            // "(n: X)" labels.
            Obnov();
            Invalidate();
        }

      void kliknuto(int i)
      {
          // A button counts once per selection, and no more than five moves are taken.
          if (!aktivni[i] && h.navoleno.Count < 5)
          {
              aktivni[i] = true;
              // Text[0] is the bare move character here, because an unpicked button has not yet
              // been relabelled.
              h.navoleno.Add(cbs[i].Text[0]);
              // For example, picking "L" as the third move relabels its button to "(3: L)".
              cbs[i].Text = "(" + h.navoleno.Count + ": " + cbs[i].Text + ")";
              cbs[i].Enabled = false;
              Invalidate();

              
          }

          // Runs on every click, so once five moves are chosen a further click re-checks them
          // without adding anything.
          if (h.navoleno.Count == 5)
          {
              // If the check fails, a message is shown and the five moves stay chosen; only Zrušit
              // tah clears them.
              if (h.najdikonec().JeVubec())
              {
                  MessageBox.Show("Cesta je spatne vybrana, musite jit jinudy!");
              }
              else
                  h.Preposli();
          }
      }

      public void Obnov()
      {
          // The navigator inputs and the cancel button work only while the game is started and
          // h.ai is false.
          nx.Enabled = h.started && !h.ai;
          ny.Enabled = h.started && !h.ai;
          nor.Enabled = h.started && !h.ai;
          zrusit.Enabled = h.started && !h.ai;
          button2.Enabled = h.started && !h.ai;
          if (h.started)
          {

              for (int i = 0; i < Hra.ppoh; i++)
              {
                  aktivni[i] = false;
                  // Relabels the buttons from the current h.pohyby, so each round may offer
                  // different moves.
                  cbs[i].Text = h.pohyby[i].ToString();
                  cbs[i].Enabled = !h.ai;

              }
          }
          else
          {
              for (int i = 0; i < Hra.ppoh; i++)

                  cbs[i].Enabled = false;

          }
      }

      public void Nastav(Hra hra)
      {
          h = hra;
          // Invoke runs the refresh synchronously on the control's own thread, so the code that
          // raises the event waits until Obnov and Invalidate have run.
          h.HraZmenena += new Zmeneno(() =>
              {
                  this.Invoke((MethodInvoker)(() => 
                    {
                        Obnov();
                        this.Invalidate();
                    }));
              });
      }

      private void HraControl_Paint(object sender, PaintEventArgs e)
      {
          // Painting can happen before Nastav binds a game, or before the game has started.
          if (h == null) return;
          if (!h.started) return;
          Graphics g = e.Graphics;


          // Computed once per paint and used below for the end-of-path preview.
          Pozice vysl = h.najdikonec();


          int mx = 0;
          int my = 0;
          // Each cell is a 20×20 px square at (20x, 20y); cell (3, 5), for example, covers pixels
          // 60–79 horizontally and 100–119 vertically.
          for (int x = 0; x < Hra.len; x++)
          {
              for (int y = 0; y < Hra.len; y++)
              {

                  switch (h.xmisto(x, y))
                  {
                      case '#':
                          g.FillRectangle(Brushes.Red, new Rectangle(20 * x, 20 * y, 20, 20));
                          break;
                      case '$':
                          g.FillRectangle(Brushes.Orange, new Rectangle(20 * x, 20 * y, 20, 20));
                          Font fontx = new Font("Arial", 14, FontStyle.Bold);
                          SizeF stringSizex = g.MeasureString("$", fontx);
                          g.DrawString("$", fontx, Brushes.Yellow, 20 * x + 10 - stringSizex.Width / 2, 20 * y + 10 - stringSizex.Height / 2);
                          fontx.Dispose();
                          break;
                      case '.':
                          g.FillRectangle(Brushes.White, new Rectangle(20 * x, 20 * y, 20, 20));
                          break;
                      // All four orientation characters draw the same blue cell; the direction of
                      // the stub comes from h.misto.orientace, not from the cell's character.
                      case 'D':
                      case 'L':
                      case 'N':
                      case 'R':
                          g.FillRectangle(Brushes.Blue, new Rectangle(20 * x, 20 * y, 20, 20));
                          // Reset for each such cell because mx and my are shared across the loop.
                          mx = 0;
                          my = 0;
                          switch (h.misto.orientace)
                          {
                              case 'L':
                                  mx--;
                                  break;
                              case 'R':
                                  mx++;
                                  break;
                              case 'N':
                                  my--;
                                  break;
                              case 'D':
                                  my++;
                                  break;
                          }

                          using (Pen pen = new Pen(Color.Yellow,5))
                              g.DrawLine(pen, new Point(20 * x + 10,20 *y +10), new Point(20 * x + 10 + 10 * mx, 20 *y + 10 + 10 * my));
                          break;
                      case 'X':
                          g.FillRectangle(Brushes.Black, new Rectangle(20 * x, 20 * y, 20, 20));
                          break;

                      // Arrow cells draw a shaft across the cell with a two-line head at the
                      // pointing end; here the head is at the left, x+2.
                      case '<':
                          g.FillRectangle(Brushes.White, new Rectangle(20 * x, 20 * y, 20, 20));
                          g.DrawLine(Pens.Black, new Point(20 * x + 18, 20 * y + 10), new Point(20 * x + 2, 20 * y + 10));
                          g.DrawLine(Pens.Black, new Point(20 * x + 7, 20 * y + 15), new Point(20 * x + 2, 20 * y + 10));
                          g.DrawLine(Pens.Black, new Point(20 * x + 7, 20 * y + 5), new Point(20 * x + 2, 20 * y + 10));
                          break;
                      case '>':
                          g.FillRectangle(Brushes.White, new Rectangle(20 * x, 20 * y, 20, 20));
                          g.DrawLine(Pens.Black, new Point(20 * x + 18, 20 * y + 10), new Point(20 * x + 2, 20 * y + 10));
                          g.DrawLine(Pens.Black, new Point(20 * x + 13, 20 * y + 15), new Point(20 * x + 18, 20 * y + 10));
                          g.DrawLine(Pens.Black, new Point(20 * x + 13, 20 * y + 5), new Point(20 * x + 18, 20 * y + 10));
                          break;
                      case '^':
                          g.FillRectangle(Brushes.White, new Rectangle(20 * x, 20 * y, 20, 20));
                          g.DrawLine(Pens.Black, new Point(20 * x + 10, 20 * y + 2), new Point(20 * x + 10, 20 * y + 18));
                          g.DrawLine(Pens.Black, new Point(20 * x + 10, 20 * y + 2), new Point(20 * x + 5, 20 * y + 13));
                          g.DrawLine(Pens.Black, new Point(20 * x + 10, 20 * y + 2), new Point(20 * x + 15, 20 * y + 13));
                          break;
                      case 'v':
                          g.FillRectangle(Brushes.White, new Rectangle(20 * x, 20 * y, 20, 20));
                          g.DrawLine(Pens.Black, new Point(20 * x + 10, 20 * y + 18), new Point(20 * x + 10, 20 * y + 2));
                          g.DrawLine(Pens.Black, new Point(20 * x + 10, 20 * y + 18), new Point(20 * x + 5, 20 * y + 7));
                          g.DrawLine(Pens.Black, new Point(20 * x + 10, 20 * y + 18), new Point(20 * x + 15, 20 * y + 7));
                          break;
                      // Any other character is printed as text inside a blue outline, so
                      // unexpected board values stay visible.
                      default:
                          g.DrawRectangle(Pens.Blue, new Rectangle(20 * x, 20 * y, 20, 20));
                          g.DrawString(h.xmisto(x, y).ToString(), DefaultFont, Brushes.Black, x * 20, y * 20);

                          break;
                  }
              }
          }

          // Cleared again because the cell loop may have left them set.
          mx = 0;
          my = 0;
          // The preview is drawn only when the computed end differs from the current position
          // h.misto.
          if (!vysl.Rovna(h.misto))
          {
             Pozice po = h.misto;
              // Steps through all chosen moves except the last one, starting from h.misto; each
              // intermediate cell is numbered 1, 2, and so on, while the cell after the last move
              // is marked below through vysl.
              for (int i = 0; i < h.navoleno.Count - 1; i++)
              {
                  po = h.udelej(po, h.navoleno[i]);
                  Font fontx = new Font("Arial", 14, FontStyle.Bold);
                  SizeF stringSizex = g.MeasureString((i + 1).ToString(), fontx);
                  g.DrawString((i + 1).ToString(), fontx, Brushes.Red, 20 * po.x + 10 - stringSizex.Width / 2, 20 * po.y + 10 - stringSizex.Height / 2);
                  fontx.Dispose();

              }


              // When vysl equals Pozice.Vubec(), no end cell is drawn and an error text appears
              // just below the 400 px board area.
              if (!vysl.Rovna(Pozice.Vubec()))
              {

                  g.FillRectangle(Brushes.Yellow, new Rectangle(20 * vysl.x, 20 * vysl.y, 20, 20));

                  switch (vysl.orientace)
                  {
                      case 'L':
                          mx--;
                          break;
                      case 'R':
                          mx++;
                          break;
                      case 'N':
                          my--;
                          break;
                      case 'D':
                          my++;
                          break;
                  }

                  // The green stub shows the orientation at the end, computed the same way as for
                  // the player's own cell.
                  using (Pen pen = new Pen(Color.Green, 5))
                      g.DrawLine(pen, new Point(20 * vysl.x + 10, 20 * vysl.y + 10), new Point(20 * vysl.x + 10 + 10 * mx, 20 * vysl.y + 10 + 10 * my));

              }
              else
              {
                  g.DrawString("Chybna posloupnost!", DefaultFont, Brushes.Red, new PointF(20, 400 + 10));
              }
          }

          // Grid lines are drawn every 20 px for Hra.len lines, each with a fixed length of 400
          // px.
          for (int i = 0; i < Hra.len; i++)
              g.DrawLine(Pens.Gray, new Point(i * 20, 0), new Point(i * 20, 400));

          for (int i = 0; i < Hra.len; i++)
              g.DrawLine(Pens.Gray, new Point(0, i * 20), new Point(400, i * 20));
      }

      private void HraControl_Load(object sender, EventArgs e)
      {
      }

      private void button2_Click(object sender, EventArgs e)
      {
          Pozice cil;
          // The inputs run from 1 to 20 and are turned into 0-based cells, so a value of 5 becomes
          // index 4.
          cil.x = (int)nx.Value - 1;
          cil.y = (int)ny.Value - 1;
          // The orientation is the first character of the selected item, one of N, D, L or R.
          cil.orientace = ((string)nor.SelectedItem)[0];
          List<char> seznam = h.PathFind(cil);

          // An empty list means no route was found; otherwise the route replaces the manual
          // selection and is passed on with Preposli.
          if (seznam.Count > 0)
          {
              h.navoleno = seznam;
              h.Preposli();
          }
          else
          {
              MessageBox.Show("To nejde...");
          }

      }

      
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
      protected override void Dispose(bool disposing)
      {
          // The components container is released only on an explicit Dispose, not on the finaliser
          // path.
          if (disposing && (components != null))
          {
              components.Dispose();
          }
          base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
          this.ny = new System.Windows.Forms.NumericUpDown();
          this.nx = new System.Windows.Forms.NumericUpDown();
          this.button2 = new System.Windows.Forms.Button();
          this.nor = new System.Windows.Forms.ComboBox();
          this.label1 = new System.Windows.Forms.Label();
          ((System.ComponentModel.ISupportInitialize)(this.ny)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this.nx)).BeginInit();
          this.SuspendLayout();
          // 
          // ny
          // 
          this.ny.Location = new System.Drawing.Point(258, 407);
          this.ny.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
          this.ny.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
          this.ny.Name = "ny";
          this.ny.Size = new System.Drawing.Size(46, 20);
          this.ny.TabIndex = 8;
          this.ny.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
          // 
          // nx
          // 
          this.nx.Location = new System.Drawing.Point(206, 407);
          this.nx.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
          this.nx.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
          this.nx.Name = "nx";
          this.nx.Size = new System.Drawing.Size(46, 20);
          this.nx.TabIndex = 7;
          this.nx.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
          // 
          // button2
          // 
          this.button2.Location = new System.Drawing.Point(390, 404);
          this.button2.Name = "button2";
          this.button2.Size = new System.Drawing.Size(75, 23);
          this.button2.TabIndex = 6;
          this.button2.Text = "Naviguj";
          this.button2.UseVisualStyleBackColor = true;
          this.button2.Click += new System.EventHandler(this.button2_Click);
          // 
          // nor
          // 
          this.nor.FormattingEnabled = true;
          this.nor.Items.AddRange(new object[] {
            "N",
            "D",
            "L",
            "R"});
          this.nor.Location = new System.Drawing.Point(310, 406);
          this.nor.Name = "nor";
          this.nor.Size = new System.Drawing.Size(51, 21);
          this.nor.TabIndex = 9;
          // 
          // label1
          // 
          this.label1.AutoSize = true;
          this.label1.Location = new System.Drawing.Point(129, 409);
          this.label1.Name = "label1";
          this.label1.Size = new System.Drawing.Size(56, 13);
          this.label1.TabIndex = 10;
          this.label1.Text = "Navigátor:";
          // 
          // HraControl
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
          this.Controls.Add(this.label1);
          this.Controls.Add(this.nor);
          this.Controls.Add(this.ny);
          this.Controls.Add(this.nx);
          this.Controls.Add(this.button2);
          this.Name = "HraControl";
          this.Size = new System.Drawing.Size(477, 488);
          this.Load += new System.EventHandler(this.HraControl_Load);
          this.Paint += new System.Windows.Forms.PaintEventHandler(this.HraControl_Paint);
          ((System.ComponentModel.ISupportInitialize)(this.ny)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this.nx)).EndInit();
          this.ResumeLayout(false);
          this.PerformLayout();

      }

      #endregion
  }
}
