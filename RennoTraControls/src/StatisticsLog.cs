using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace RennoTra.Controls
{
    /// <summary>
    /// The practice log: the question counters on a line at the top, and below them a read-only
    /// rich text log. Text is appended in the current style, which a styled AddTextLog sets and
    /// TextLogReset turns back to plain.
    /// </summary>
    public class StatisticsLog : UserControl
    {
        private readonly Label lblCounters = new Label();
        private readonly RichTextBox rtbLog = new RichTextBox();
        private int currentVariant;
        private int plannedVariants;
        private int processedVariants;
        private int rightAnswers;
        private int wrongAnswers;
        private int memorizedVariants;
        private Font logFont;
        private Color logColor;

        /// <summary>
        /// Mono's text layout notes fonts with kerning in a static table and may add the same font
        /// twice while it lays out a line of mixed fonts again, which throws from a resize. The
        /// table is swapped for one that takes a repeated font quietly.
        /// </summary>
        static StatisticsLog()
        {
            Type line = typeof(TextBoxBase).Assembly.GetType("System.Windows.Forms.Line");
            FieldInfo fonts = line == null ? null : line.GetField("kerning_fonts", BindingFlags.Static | BindingFlags.NonPublic);
            if (fonts != null && fonts.GetValue(null) is Hashtable)
            {
                fonts.SetValue(null, new RepeatTolerantTable((Hashtable)fonts.GetValue(null)));
            }
        }

        private class RepeatTolerantTable : Hashtable
        {
            public RepeatTolerantTable(IDictionary entries) : base(entries) { }

            public override void Add(object key, object value)
            {
                this[key] = value;
            }
        }

        public StatisticsLog()
        {
            lblCounters.Dock = DockStyle.Top;
            lblCounters.Height = 20;
            lblCounters.TextAlign = ContentAlignment.MiddleLeft;
            rtbLog.Dock = DockStyle.Fill;
            rtbLog.ReadOnly = true;
            rtbLog.BackColor = SystemColors.Window;
            Controls.Add(rtbLog);
            Controls.Add(lblCounters);
            TextLogReset();
            ShowCounters();
        }

        public int CurrentVariant
        {
            get { return currentVariant; }
            set { currentVariant = value; ShowCounters(); }
        }

        public int PlannedVariants
        {
            get { return plannedVariants; }
            set { plannedVariants = value; ShowCounters(); }
        }

        public int ProcessedVariants
        {
            get { return processedVariants; }
            set { processedVariants = value; ShowCounters(); }
        }

        public int RightAnswers
        {
            get { return rightAnswers; }
            set { rightAnswers = value; ShowCounters(); }
        }

        public int WrongAnswers
        {
            get { return wrongAnswers; }
            set { wrongAnswers = value; ShowCounters(); }
        }

        public int MemorizedVariants
        {
            get { return memorizedVariants; }
            set { memorizedVariants = value; ShowCounters(); }
        }

        /// <summary>The questions still to ask, the current one included.</summary>
        public int RemainingVariants
        {
            get { return plannedVariants - currentVariant + 1; }
        }

        public void ClearStatistics()
        {
            currentVariant = plannedVariants = processedVariants = 0;
            rightAnswers = wrongAnswers = memorizedVariants = 0;
            ShowCounters();
        }

        public void ClearLog()
        {
            rtbLog.Clear();
        }

        public void TextLogReset()
        {
            logFont = Font;
            logColor = ForeColor;
        }

        public void AddTextLog(string text)
        {
            int start = rtbLog.TextLength;
            rtbLog.AppendText(text);
            rtbLog.Select(start, rtbLog.TextLength - start);
            rtbLog.SelectionFont = logFont;
            rtbLog.SelectionColor = logColor;
            rtbLog.Select(rtbLog.TextLength, 0);
            rtbLog.ScrollToCaret();
        }

        public void AddTextLog(string text, FontStyle style)
        {
            AddTextLog(text, new Font(Font, style));
        }

        public void AddTextLog(string text, Font font)
        {
            logFont = font;
            AddTextLog(text);
        }

        public void AddTextLog(string text, Font font, Color color)
        {
            logColor = color;
            AddTextLog(text, font);
        }

        private void ShowCounters()
        {
            lblCounters.Text = string.Format(
                "Question: {0} of {1}   Remaining: {2}   Answered: {3}   Right: {4}   Wrong: {5}   Memorized: {6}",
                currentVariant, plannedVariants, Math.Max(RemainingVariants, 0), processedVariants,
                rightAnswers, wrongAnswers, memorizedVariants);
        }
    }
}
