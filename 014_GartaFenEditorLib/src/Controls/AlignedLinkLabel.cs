using System;
using System.Drawing;
using System.Windows.Forms;

namespace GartaFen.EditorLib.Controls
{
	/// <summary>
	/// A LinkLabel whose centred or right-aligned text Mono draws whole. Mono measures where the
	/// link's text lies with the alignment already applied, then moves that place once more by the
	/// alignment's offset and clips the text to it, so the text shows cut, or not at all. Under Mono
	/// the link's measure reads the alignment as TopLeft; the text is still drawn by the alignment set.
	/// </summary>
	public class AlignedLinkLabel : LinkLabel
	{
		static readonly bool OnMono = Type.GetType("Mono.Runtime") != null;

		public override ContentAlignment TextAlign
		{
			get { return OnMono ? ContentAlignment.TopLeft : base.TextAlign; }
			set { base.TextAlign = value; }
		}
	}
}
