using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GpsToolsNET;

namespace GpsShapeNET {
	/// <summary>
	/// The wrappers hand GpsLibCE positions as handles (Position.Handle). Through this callback the
	/// library reads a position's X and Y in the grid of a datum grid template (easting and
	/// northing on a grid, else longitude and latitude), makes a position from a template and X, Y,
	/// and holds the positions it keeps, such as a shape's template, until it lets them go.
	/// </summary>
	internal static class Positions {
		delegate int PositionCall(int op, int pos, int template, ref double x, ref double y);

		[DllImport("GpsLibCE")]
		static extern void GpsLibCE_SetPositionCallback(PositionCall call);

		static PositionCall m_call;
		static Position m_made;
		static readonly Dictionary<int, List<Position>> m_held = new Dictionary<int, List<Position>>();

		internal static void Register() {
			lock (m_held) {
				if (m_call != null)
					return;
				PositionCall call = Call;
				GpsLibCE_SetPositionCallback(call);
				m_call = call;
			}
		}

		static int Call(int op, int pos, int template, ref double x, ref double y) {
			try {
				lock (m_held) {
					Position t = template != 0 ? new Position(template) : null;
					bool grid = t != null && t.Grid != Grid.NO_GRID;
					List<Position> held;
					switch (op) {
					case 0:
						Position p = new Position(pos);
						if (t != null) {
							p = p.Copy();
							p.MakeSameDatum(t);
							p.MakeSameGrid(t);
						}
						x = grid ? p.Easting : p.Longitude;
						y = grid ? p.Northing : p.Latitude;
						return 0;
					case 1:
						m_made = t != null ? t.Copy() : new Position();
						if (grid) {
							m_made.Easting = x;
							m_made.Northing = y;
						} else {
							m_made.Longitude = x;
							m_made.Latitude = y;
						}
						return m_made.Handle;
					case 2:
						if (!m_held.TryGetValue(pos, out held))
							m_held[pos] = held = new List<Position>();
						held.Add(new Position(pos));
						return 0;
					default:
						if (m_held.TryGetValue(pos, out held)) {
							held.RemoveAt(0);
							if (held.Count == 0)
								m_held.Remove(pos);
						}
						return 0;
					}
				}
			} catch (Exception) {
				return -1;
			}
		}
	}
}
