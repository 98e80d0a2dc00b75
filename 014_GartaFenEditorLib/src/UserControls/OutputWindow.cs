using System;
using System.Drawing;
using System.Windows.Forms;
using GartaFen.Core;

namespace GartaFen.EditorLib.UserControls
{
    /// <summary>
    /// Shows the Tracer's messages as they come: the window takes the queued traces a few times a
    /// second and appends them as lines, errors in red and warnings in brown. Normal detail shows
    /// information and the levels above it; trace detail shows every message the Tracer lets
    /// through.
    /// </summary>
    public class OutputWindow : UserControl
    {
        public enum OutputDetail { Normal, trace }

        private const int _maxLines = 1000;
        private readonly ListBox _uiLines;
        private readonly Timer _timer;
        private OutputDetail _traceLevel = OutputDetail.Normal;

        public OutputWindow()
        {
            _uiLines = new ListBox();
            _uiLines.Dock = DockStyle.Fill;
            _uiLines.IntegralHeight = false;
            _uiLines.HorizontalScrollbar = true;
            _uiLines.DrawMode = DrawMode.OwnerDrawFixed;
            _uiLines.DrawItem += new DrawItemEventHandler(Lines_DrawItem);
            Controls.Add(_uiLines);
            _timer = new Timer();
            _timer.Interval = 250;
            _timer.Tick += new EventHandler(Timer_Tick);
        }

        public OutputDetail TraceLevel
        {
            get { return _traceLevel; }
            set { _traceLevel = value; }
        }

        /// <summary>The lines shown, oldest first.</summary>
        public string[] Lines
        {
            get
            {
                string[] lines = new string[_uiLines.Items.Count];
                for (int i = 0; i < lines.Length; i++)
                    lines[i] = ((Tracer.TraceObject)_uiLines.Items[i]).Line;
                return lines;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>Takes the queued traces now and appends those the detail lets through.</summary>
        public void UpdateTraces()
        {
            Tracer.TraceObject[] traces = Tracer.GetTraces();
            if (traces.Length == 0)
                return;
            Tracer.Levels shown = _traceLevel == OutputDetail.Normal ? Tracer.Levels.Information : Tracer.Levels.VerboseDebug;
            _uiLines.BeginUpdate();
            foreach (Tracer.TraceObject trace in traces)
                if (trace.Level <= shown)
                    _uiLines.Items.Add(trace);
            while (_uiLines.Items.Count > _maxLines)
                _uiLines.Items.RemoveAt(0);
            _uiLines.EndUpdate();
            if (_uiLines.Items.Count > 0)
                _uiLines.TopIndex = _uiLines.Items.Count - 1;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            UpdateTraces();
        }

        private void Lines_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0)
                return;
            Tracer.TraceObject trace = (Tracer.TraceObject)_uiLines.Items[e.Index];
            Color color = trace.Level <= Tracer.Levels.Error ? Color.Red
                : trace.Level == Tracer.Levels.Warning ? Color.Brown : e.ForeColor;
            TextRenderer.DrawText(e.Graphics, trace.Line, e.Font, e.Bounds, color, TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
        }
    }
}
