// Stand-in for the Gui.Wizard wizard control (Gui.Wizard): pages shown one at a time above a
// Back / Next / Cancel bar; leaving and entering a page raise the page's events, Next on the
// last page (or a finish page) and Cancel close the form; only the members EaselEditor (005) and
// PlayerInstaller (022) use.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Gui.Wizard
{
	public delegate void PageEventHandler(object sender, PageEventArgs e);

	public class PageEventArgs : EventArgs
	{
		public PageEventArgs(int pageIndex)
		{
			PageIndex = pageIndex;
		}

		/// <summary>The index of the page the wizard goes to; a handler may change it.</summary>
		public int PageIndex { get; set; }
	}

	public class PageCollection : Collection<WizardPage>
	{
		private readonly Wizard _wizard;

		internal PageCollection(Wizard wizard)
		{
			_wizard = wizard;
		}

		public void AddRange(WizardPage[] pages)
		{
			foreach (WizardPage page in pages)
				Add(page);
		}

		protected override void InsertItem(int index, WizardPage page)
		{
			base.InsertItem(index, page);
			page.Dock = DockStyle.Fill;
			page.Visible = page == _wizard.Page;
			if (!_wizard.Controls.Contains(page))
				_wizard.Controls.Add(page);
			_wizard.UpdateButtons();
		}

		protected override void RemoveItem(int index)
		{
			_wizard.Controls.Remove(this[index]);
			base.RemoveItem(index);
			_wizard.UpdateButtons();
		}

		protected override void ClearItems()
		{
			foreach (WizardPage page in this)
				_wizard.Controls.Remove(page);
			base.ClearItems();
			_wizard.Page = null;
		}
	}

	public class Wizard : UserControl
	{
		private readonly Panel _buttonBar = new Panel();
		private readonly Button _back = new Button();
		private readonly Button _next = new Button();
		private readonly Button _cancel = new Button();
		private readonly Stack<WizardPage> _pageStack = new Stack<WizardPage>();
		private bool _nextEnabled = true, _backEnabled = true;
		private string _nextText = "&Next >", _finishText = "&Finish";

		public Wizard()
		{
			Pages = new PageCollection(this);
			_back.Text = "< &Back";
			_cancel.Text = "Cancel";
			_buttonBar.Width = 400;
			int x = 0;
			foreach (Button button in new[] { _cancel, _next, _back })
			{
				x += button == _cancel ? 85 : button == _next ? 85 : 75;
				button.Size = new Size(75, 23);
				button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				button.Location = new Point(_buttonBar.Width - x, 13);
				_buttonBar.Controls.Add(button);
			}
			_back.Click += (s, e) => Back();
			_next.Click += (s, e) => Next();
			_cancel.Click += (s, e) => Cancel();
			_buttonBar.Dock = DockStyle.Bottom;
			_buttonBar.Height = 48;
			_buttonBar.Paint += (s, e) => ControlPaint.DrawBorder3D(e.Graphics, 0, 0, _buttonBar.Width, 2, Border3DStyle.Etched, Border3DSide.Top);
			Controls.Add(_buttonBar);
		}

		public PageCollection Pages { get; }

		/// <summary>The page shown.</summary>
		public WizardPage Page { get; internal set; }

		/// <summary>Back returns to the page shown before, not the page before in the list.</summary>
		public bool UsePageStack { get; set; }

		public bool NextEnabled { get { return _nextEnabled; } set { _nextEnabled = value; UpdateButtons(); } }
		public bool BackEnabled { get { return _backEnabled; } set { _backEnabled = value; UpdateButtons(); } }
		public bool CancelEnabled { get { return _cancel.Enabled; } set { _cancel.Enabled = value; } }
		public string NextText { get { return _nextText; } set { _nextText = value; UpdateButtons(); } }
		public string BackText { get { return _back.Text; } set { _back.Text = value; } }
		public string CancelText { get { return _cancel.Text; } set { _cancel.Text = value; } }
		public string FinishText { get { return _finishText; } set { _finishText = value; UpdateButtons(); } }

		/// <summary>Raised by Cancel; the form closes unless a handler cancels.</summary>
		public event CancelEventHandler CloseFromCancel;

		private bool OnFinishPage
		{
			get { return Page != null && (Page.IsFinishPage || Pages.IndexOf(Page) == Pages.Count - 1); }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Page == null && Pages.Count > 0)
				ShowPage(Pages[0], true);
		}

		/// <summary>Leaves the page forwards: to the page its CloseFromNext names, or closes the
		/// form on the last page.</summary>
		public void Next()
		{
			if (Page == null || !_nextEnabled)
				return;
			bool finish = OnFinishPage;
			PageEventArgs args = new PageEventArgs(Pages.IndexOf(Page) + 1);
			Page.OnCloseFromNext(args);
			if (finish || args.PageIndex < 0 || args.PageIndex >= Pages.Count)
			{
				CloseForm(DialogResult.OK);
				return;
			}
			_pageStack.Push(Page);
			ShowPage(Pages[args.PageIndex], true);
		}

		public void Back()
		{
			if (Page == null)
				return;
			int index = Pages.IndexOf(Page) - 1;
			if (UsePageStack)
			{
				while (_pageStack.Count > 0 && !Pages.Contains(_pageStack.Peek()))
					_pageStack.Pop();
				if (_pageStack.Count > 0)
					index = Pages.IndexOf(_pageStack.Peek());
			}
			if (index < 0)
				return;
			PageEventArgs args = new PageEventArgs(index);
			Page.OnCloseFromBack(args);
			if (args.PageIndex < 0 || args.PageIndex >= Pages.Count)
				return;
			if (_pageStack.Count > 0)
				_pageStack.Pop();
			ShowPage(Pages[args.PageIndex], false);
		}

		private void Cancel()
		{
			CancelEventArgs args = new CancelEventArgs();
			if (CloseFromCancel != null)
				CloseFromCancel(this, args);
			if (!args.Cancel)
				CloseForm(DialogResult.Cancel);
		}

		private void CloseForm(DialogResult result)
		{
			Form form = FindForm();
			if (form == null)
				return;
			form.DialogResult = result;
			form.Close();
		}

		private void ShowPage(WizardPage page, bool forward)
		{
			WizardPage old = Page;
			Page = page;
			page.Visible = true;
			page.BringToFront();
			if (old != null && old != page)
				old.Visible = false;
			UpdateButtons();
			if (forward)
				page.OnShowFromNext();
			else
				page.OnShowFromBack();
		}

		internal void UpdateButtons()
		{
			int index = Page == null ? -1 : Pages.IndexOf(Page);
			_next.Text = OnFinishPage ? _finishText : _nextText;
			_next.Enabled = _nextEnabled && Page != null;
			_back.Enabled = _backEnabled && (index > 0 || (UsePageStack && _pageStack.Count > 0));
		}
	}

	public class WizardPage : Panel
	{
		/// <summary>Next on this page closes the wizard.</summary>
		public bool IsFinishPage { get; set; }

		public event EventHandler ShowFromNext;
		public event EventHandler ShowFromBack;
		public event PageEventHandler CloseFromNext;
		public event PageEventHandler CloseFromBack;

		internal void OnShowFromNext() { ShowFromNext?.Invoke(this, EventArgs.Empty); }
		internal void OnShowFromBack() { ShowFromBack?.Invoke(this, EventArgs.Empty); }
		internal void OnCloseFromNext(PageEventArgs e) { CloseFromNext?.Invoke(this, e); }
		internal void OnCloseFromBack(PageEventArgs e) { CloseFromBack?.Invoke(this, e); }
	}
}
