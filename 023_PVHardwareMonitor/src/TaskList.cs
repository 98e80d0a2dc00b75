/*
 * Paints a list of task rows itself. TaskListControl keeps TaskListItem objects in an ArrayList,
 * and OnPaint draws every row on each repaint. AddItem and ClearList call Invalidate so the list
 * is redrawn. UpdateItem replaces a row without calling Invalidate, so that change shows only on
 * the next repaint.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace PVHardwareMonitor {
	/// <summary>
	/// One row of the monitor list: a priority icon (1 to 3), the description, a bar showing
	/// Progress (0 to 100) with the AssignedTo text on it, and the date when the list shows dates.
	/// </summary>
	public class TaskListItem {
		public int TaskID;
		public int Priority;
		public string AssignedTo;
		public string Description;
		public string Status;
		public int Progress;
		public DateTime DueDate;

		public TaskListItem(int taskID, int priority, string assignedTo, string description, string status, int progress, DateTime dueDate) {
			TaskID = taskID;
			Priority = priority;
			AssignedTo = assignedTo;
			Description = description;
			Status = status;
			Progress = progress;
			DueDate = dueDate;
		}
	}

	/// <summary>
	/// Owner-drawn list of TaskListItem rows, one per monitor; Images holds the priority icons.
	/// </summary>
	public class TaskListControl : Control {
		const int RowHeight = 22;
		ArrayList items = new ArrayList();
		public ImageList Images;
		public bool DisplayDate = true;

		public TaskListControl() {
			DoubleBuffered = true;
			BackColor = SystemColors.Window;
		}

		public void ClearList() {
			items.Clear();
			Invalidate();
		}

		public void AddItem(TaskListItem item) {
			items.Add(item);
			Invalidate();
		}

		public TaskListItem GetItem(int index) {
			return (TaskListItem) items[index];
		}

		public void UpdateItem(int index, TaskListItem item) {
			items[index] = item;
		}

		protected override void OnPaint(PaintEventArgs e) {
			Graphics g = e.Graphics;
			int dateWidth = DisplayDate ? 70 : 0;
			// The width left after a 20 px margin and the date column is split in half: one half
			// for the description and one for the bar. For example, a width of 300 with dates
			// shown gives (300-20-70)/2 = 105.
			int textWidth = (Width - 20 - dateWidth) / 2;
			for (int i = 0; i < items.Count; i++) {
				TaskListItem t = (TaskListItem) items[i];
				// Rows are stacked at RowHeight each, so the third row (i=2) starts at y=44.
				int y = i * RowHeight;
				// Priority 1 maps to Images[0]. A priority outside 1 to the image count draws no
				// icon.
				if (Images != null && t.Priority >= 1 && t.Priority <= Images.Images.Count)
					g.DrawImage(Images.Images[t.Priority - 1], 2, y + (RowHeight - Images.ImageSize.Height) / 2);
				g.DrawString(t.Description, Font, SystemBrushes.WindowText, 18, y + 4);
				Rectangle bar = new Rectangle(18 + textWidth, y + 3, textWidth, RowHeight - 6);
				g.DrawRectangle(SystemPens.ControlDark, bar);
				// Progress is clamped to 0..100 and scaled to the bar's inner width. For example,
				// 50 on a 105 px bar gives 50*104/100 = 52 px with integer division.
				int fill = Math.Max(0, Math.Min(100, t.Progress)) * (bar.Width - 1) / 100;
				g.FillRectangle(SystemBrushes.Highlight, bar.X + 1, bar.Y + 1, fill, bar.Height - 1);
				g.DrawString(t.AssignedTo, Font, SystemBrushes.WindowText, bar.X + 4, y + 4);
				if (DisplayDate)
					g.DrawString(t.DueDate.ToShortDateString(), Font, SystemBrushes.WindowText, Width - dateWidth, y + 4);
				g.DrawLine(SystemPens.ControlLight, 0, y + RowHeight - 1, Width, y + RowHeight - 1);
			}
		}
	}
}
