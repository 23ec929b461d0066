using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Builds a <see cref="PathEx"/> from SVG path data ("M 0 0 L 10 0 Z"), as the SVG drawings and
	/// the chart adapters read it. All commands are supported in absolute and relative form; arcs
	/// and quadratic curves become cubic Bezier segments. An optional SVG transform list
	/// ("scale(15,15)", "translate(x,y)", "rotate(a)", "matrix(a,b,c,d,e,f)") is applied to every point.
	/// </summary>
	internal static class SvgPathParser
	{
		public static PathEx FromString(string data) => FromString(data, null);

		public static PathEx FromString(string data, string transform)
		{
			var matrix = ParseTransform(transform);
			var segments = new List<PathEx.Segment>();
			var tokens = new Tokenizer(data ?? string.Empty);
			Vector2 current = Vector2.Zero, start = Vector2.Zero, lastControl = Vector2.Zero;
			char command = ' ', previous = ' ';
			bool open = false;
			Func<Vector2, Vector2> map = p => Vector2.Transform(p, matrix);
			while (tokens.SkipSeparators())
			{
				if (tokens.NextIsCommand)
					command = tokens.ReadCommand();
				else if (command == ' ')
					throw new FormatException("SVG path data must start with a command: " + data);
				// A segment after a close path continues from the closed figure's start point.
				if (!open && char.ToUpperInvariant(command) != 'M')
				{
					segments.Add(PathEx.Segment.MoveTo(map(current)));
					open = true;
				}
				bool relative = char.IsLower(command);
				Vector2 origin = relative ? current : Vector2.Zero;
				switch (char.ToUpperInvariant(command))
				{
					case 'M':
						if (open)
							segments.Add(PathEx.Segment.FigureEnd(false));
						current = start = origin + tokens.ReadPoint();
						segments.Add(PathEx.Segment.MoveTo(map(current)));
						open = true;
						// Further coordinate pairs after a moveto are implicit linetos.
						command = relative ? 'l' : 'L';
						break;
					case 'L':
						current = origin + tokens.ReadPoint();
						segments.Add(PathEx.Segment.LineTo(map(current)));
						break;
					case 'H':
						current = new Vector2((relative ? current.X : 0) + tokens.ReadNumber(), current.Y);
						segments.Add(PathEx.Segment.LineTo(map(current)));
						break;
					case 'V':
						current = new Vector2(current.X, (relative ? current.Y : 0) + tokens.ReadNumber());
						segments.Add(PathEx.Segment.LineTo(map(current)));
						break;
					case 'C':
					case 'S':
					{
						Vector2 c1 = char.ToUpperInvariant(command) == 'C' ? origin + tokens.ReadPoint()
							: ("CcSs".IndexOf(previous) >= 0 ? 2 * current - lastControl : current);
						Vector2 c2 = origin + tokens.ReadPoint();
						Vector2 end = origin + tokens.ReadPoint();
						segments.Add(PathEx.Segment.BezierTo(map(c1), map(c2), map(end)));
						lastControl = c2;
						current = end;
						break;
					}
					case 'Q':
					case 'T':
					{
						Vector2 q = char.ToUpperInvariant(command) == 'Q' ? origin + tokens.ReadPoint()
							: ("QqTt".IndexOf(previous) >= 0 ? 2 * current - lastControl : current);
						Vector2 end = origin + tokens.ReadPoint();
						segments.Add(PathEx.Segment.BezierTo(map(current + 2f / 3f * (q - current)), map(end + 2f / 3f * (q - end)), map(end)));
						lastControl = q;
						current = end;
						break;
					}
					case 'A':
					{
						float rx = Math.Abs(tokens.ReadNumber()), ry = Math.Abs(tokens.ReadNumber());
						float angle = tokens.ReadNumber();
						bool largeArc = tokens.ReadFlag(), sweep = tokens.ReadFlag();
						Vector2 end = origin + tokens.ReadPoint();
						AddArc(segments, map, current, end, rx, ry, angle, largeArc, sweep);
						current = end;
						break;
					}
					case 'Z':
						segments.Add(PathEx.Segment.FigureEnd(true));
						current = start;
						open = false;
						break;
					default:
						throw new FormatException("Unknown SVG path command '" + command + "' in: " + data);
				}
				previous = command;
				// A close path takes no parameters.
				if (char.ToUpperInvariant(command) == 'Z' && tokens.SkipSeparators() && !tokens.NextIsCommand)
					throw new FormatException("Numbers after a close path command in: " + data);
			}
			if (open)
				segments.Add(PathEx.Segment.FigureEnd(false));
			return new PathEx(segments, FillModeEx.Alternate);
		}

		/// <summary>
		/// Endpoint arc to centre form (SVG 1.1, appendix F.6.5), then one cubic Bezier per quarter
		/// turn at most. Zero radii give a straight line.
		/// </summary>
		private static void AddArc(List<PathEx.Segment> segments, Func<Vector2, Vector2> map, Vector2 from, Vector2 to, float rx, float ry, float angle, bool largeArc, bool sweep)
		{
			if (from == to)
				return;
			if (rx == 0 || ry == 0)
			{
				segments.Add(PathEx.Segment.LineTo(map(to)));
				return;
			}
			double phi = angle * Math.PI / 180, cos = Math.Cos(phi), sin = Math.Sin(phi);
			double dx = (from.X - to.X) / 2.0, dy = (from.Y - to.Y) / 2.0;
			double x1 = cos * dx + sin * dy, y1 = -sin * dx + cos * dy;
			double lambda = x1 * x1 / ((double)rx * rx) + y1 * y1 / ((double)ry * ry);
			double rxd = rx, ryd = ry;
			if (lambda > 1)
			{
				rxd *= Math.Sqrt(lambda);
				ryd *= Math.Sqrt(lambda);
			}
			double num = rxd * rxd * ryd * ryd - rxd * rxd * y1 * y1 - ryd * ryd * x1 * x1;
			double den = rxd * rxd * y1 * y1 + ryd * ryd * x1 * x1;
			double coef = Math.Sqrt(Math.Max(0, num / den)) * (largeArc == sweep ? -1 : 1);
			double cx1 = coef * rxd * y1 / ryd, cy1 = -coef * ryd * x1 / rxd;
			double cx = cos * cx1 - sin * cy1 + (from.X + to.X) / 2.0, cy = sin * cx1 + cos * cy1 + (from.Y + to.Y) / 2.0;
			double theta1 = Math.Atan2((y1 - cy1) / ryd, (x1 - cx1) / rxd);
			double delta = Math.Atan2((-y1 - cy1) / ryd, (-x1 - cx1) / rxd) - theta1;
			if (sweep && delta < 0)
				delta += 2 * Math.PI;
			else if (!sweep && delta > 0)
				delta -= 2 * Math.PI;
			int parts = Math.Max(1, (int)Math.Ceiling(Math.Abs(delta) / (Math.PI / 2) - 1e-9));
			double step = delta / parts, k = 4.0 / 3.0 * Math.Tan(step / 4);
			Func<double, Vector2> point = t => new Vector2((float)(cx + rxd * Math.Cos(t) * cos - ryd * Math.Sin(t) * sin), (float)(cy + rxd * Math.Cos(t) * sin + ryd * Math.Sin(t) * cos));
			Func<double, Vector2> derivative = t => new Vector2((float)(-rxd * Math.Sin(t) * cos - ryd * Math.Cos(t) * sin), (float)(-rxd * Math.Sin(t) * sin + ryd * Math.Cos(t) * cos));
			for (int i = 0; i < parts; i++)
			{
				double t1 = theta1 + i * step, t2 = t1 + step;
				Vector2 p1 = point(t1), p2 = i == parts - 1 ? to : point(t2);
				segments.Add(PathEx.Segment.BezierTo(map(p1 + (float)k * derivative(t1)), map(p2 - (float)k * derivative(t2)), map(p2)));
			}
		}

		private static Matrix3x2 ParseTransform(string transform)
		{
			var result = Matrix3x2.Identity;
			if (string.IsNullOrWhiteSpace(transform))
				return result;
			foreach (var part in transform.Split(new[] { ')' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int open = part.IndexOf('(');
				if (open < 0)
				{
					if (part.Trim(' ', ',', '\t', '\r', '\n').Length == 0)
						continue;
					throw new FormatException("Invalid SVG transform: " + transform);
				}
				string name = part.Substring(0, open).Trim(' ', ',', '\t', '\r', '\n');
				var args = new List<float>();
				var tokens = new Tokenizer(part.Substring(open + 1));
				while (tokens.SkipSeparators())
					args.Add(tokens.ReadNumber());
				Matrix3x2 m;
				switch (name)
				{
					case "matrix" when args.Count == 6:
						m = new Matrix3x2(args[0], args[1], args[2], args[3], args[4], args[5]);
						break;
					case "translate" when args.Count >= 1:
						m = Matrix3x2.CreateTranslation(args[0], args.Count > 1 ? args[1] : 0);
						break;
					case "scale" when args.Count >= 1:
						m = Matrix3x2.CreateScale(args[0], args.Count > 1 ? args[1] : args[0]);
						break;
					case "rotate" when args.Count == 1 || args.Count == 3:
						m = Matrix3x2.CreateRotation((float)(args[0] * Math.PI / 180), args.Count == 3 ? new Vector2(args[1], args[2]) : Vector2.Zero);
						break;
					default:
						throw new FormatException("Invalid SVG transform: " + transform);
				}
				// In a transform list the rightmost transform applies to the points first.
				result = m * result;
			}
			return result;
		}

		private sealed class Tokenizer
		{
			private readonly string _text;
			private int _pos;

			public Tokenizer(string text)
			{
				_text = text;
			}

			/// <summary>Skips white space and commas; false at the end of the text.</summary>
			public bool SkipSeparators()
			{
				while (_pos < _text.Length && (char.IsWhiteSpace(_text[_pos]) || _text[_pos] == ','))
					_pos++;
				return _pos < _text.Length;
			}

			public bool NextIsCommand => _pos < _text.Length && "MmLlHhVvCcSsQqTtAaZz".IndexOf(_text[_pos]) >= 0;

			public char ReadCommand() => _text[_pos++];

			public Vector2 ReadPoint()
			{
				float x = ReadNumber();
				return new Vector2(x, ReadNumber());
			}

			/// <summary>Arc flags are single digits and may stand without separators ("a5 5 0 105 5").</summary>
			public bool ReadFlag()
			{
				SkipSeparators();
				if (_pos < _text.Length && (_text[_pos] == '0' || _text[_pos] == '1'))
					return _text[_pos++] == '1';
				throw new FormatException("Expected an arc flag at " + _pos + " in: " + _text);
			}

			public float ReadNumber()
			{
				SkipSeparators();
				int begin = _pos;
				if (_pos < _text.Length && (_text[_pos] == '+' || _text[_pos] == '-'))
					_pos++;
				bool dot = false, digits = false;
				while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || (!dot && _text[_pos] == '.')))
				{
					dot |= _text[_pos] == '.';
					digits |= char.IsDigit(_text[_pos]);
					_pos++;
				}
				if (digits && _pos < _text.Length && (_text[_pos] == 'e' || _text[_pos] == 'E'))
				{
					int mark = _pos++;
					if (_pos < _text.Length && (_text[_pos] == '+' || _text[_pos] == '-'))
						_pos++;
					if (_pos < _text.Length && char.IsDigit(_text[_pos]))
						while (_pos < _text.Length && char.IsDigit(_text[_pos]))
							_pos++;
					else
						_pos = mark;
				}
				if (!digits)
					throw new FormatException("Expected a number at " + begin + " in: " + _text);
				return float.Parse(_text.Substring(begin, _pos - begin), NumberStyles.Float, CultureInfo.InvariantCulture);
			}
		}
	}
}
