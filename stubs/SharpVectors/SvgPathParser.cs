// Stand-in for the outside library SharpVectors (see FileSvgReader.cs): reading SVG path data
// ("M10 10 L20 20 ...", all commands, absolute and relative) into a WPF geometry.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace SharpVectors.Renderers.Utils
{
    internal sealed class SvgPathParser
    {
        private readonly string _data;
        private int _pos;

        private SvgPathParser(string data)
        {
            _data = data ?? string.Empty;
        }

        private PathGeometry _geometry;
        private PathFigure _figure;

        internal static PathGeometry Parse(string data, FillRule fillRule)
        {
            var parser = new SvgPathParser(data) { _geometry = new PathGeometry { FillRule = fillRule } };
            parser.Draw();
            parser._geometry.Freeze();
            return parser._geometry;
        }

        /// <summary>
        /// The figure being drawn; a drawing command after a close starts a new one at the point
        /// where the closed one began.
        /// </summary>
        private void Add(PathSegment segment, Point start)
        {
            if (_figure == null || _figure.IsClosed)
            {
                _figure = new PathFigure { StartPoint = start };
                _geometry.Figures.Add(_figure);
            }
            _figure.Segments.Add(segment);
        }

        private void Draw()
        {
            Point current = new Point(), start = new Point(), lastControl = new Point();
            char command = ' ', previous = ' ';
            while (true)
            {
                SkipSeparators();
                if (_pos >= _data.Length)
                    break;
                char c = _data[_pos];
                if (char.IsLetter(c) && c != 'e' && c != 'E')
                {
                    command = c;
                    _pos++;
                }
                else if (command == ' ')
                {
                    throw new FormatException("Path data must start with a command.");
                }
                bool relative = char.IsLower(command);
                Point origin = relative ? current : new Point();
                switch (char.ToUpperInvariant(command))
                {
                    case 'M':
                        current = Offset(origin, ReadPoint());
                        _figure = new PathFigure { StartPoint = current };
                        _geometry.Figures.Add(_figure);
                        start = current;
                        // Further pairs after a moveto are linetos.
                        command = relative ? 'l' : 'L';
                        previous = 'M';
                        continue;
                    case 'Z':
                        if (_figure != null)
                            _figure.IsClosed = true;
                        current = start;
                        previous = 'Z';
                        continue;
                    case 'L':
                        current = Offset(origin, ReadPoint());
                        Add(new LineSegment(current, true), start);
                        break;
                    case 'H':
                        current = new Point(origin.X + ReadNumber(), current.Y);
                        Add(new LineSegment(current, true), start);
                        break;
                    case 'V':
                        current = new Point(current.X, origin.Y + ReadNumber());
                        Add(new LineSegment(current, true), start);
                        break;
                    case 'C':
                    {
                        Point c1 = Offset(origin, ReadPoint()), c2 = Offset(origin, ReadPoint());
                        current = Offset(origin, ReadPoint());
                        Add(new BezierSegment(c1, c2, current, true), start);
                        lastControl = c2;
                        break;
                    }
                    case 'S':
                    {
                        Point c1 = "CS".IndexOf(previous) >= 0 ? Reflect(lastControl, current) : current;
                        Point c2 = Offset(origin, ReadPoint());
                        current = Offset(origin, ReadPoint());
                        Add(new BezierSegment(c1, c2, current, true), start);
                        lastControl = c2;
                        break;
                    }
                    case 'Q':
                    {
                        Point c1 = Offset(origin, ReadPoint());
                        current = Offset(origin, ReadPoint());
                        Add(new QuadraticBezierSegment(c1, current, true), start);
                        lastControl = c1;
                        break;
                    }
                    case 'T':
                    {
                        Point c1 = "QT".IndexOf(previous) >= 0 ? Reflect(lastControl, current) : current;
                        current = Offset(origin, ReadPoint());
                        Add(new QuadraticBezierSegment(c1, current, true), start);
                        lastControl = c1;
                        break;
                    }
                    case 'A':
                    {
                        double rx = Math.Abs(ReadNumber()), ry = Math.Abs(ReadNumber()), angle = ReadNumber();
                        bool largeArc = ReadFlag(), sweep = ReadFlag();
                        current = Offset(origin, ReadPoint());
                        Add(new ArcSegment(current, new Size(rx, ry), angle, largeArc,
                            sweep ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true), start);
                        break;
                    }
                    default:
                        throw new FormatException($"Unknown path command '{command}'.");
                }
                previous = char.ToUpperInvariant(command);
            }
        }

        private static Point Offset(Point origin, Point p) => new Point(origin.X + p.X, origin.Y + p.Y);

        private static Point Reflect(Point control, Point about) => new Point(2 * about.X - control.X, 2 * about.Y - control.Y);

        private Point ReadPoint()
        {
            double x = ReadNumber();
            return new Point(x, ReadNumber());
        }

        private bool ReadFlag()
        {
            SkipSeparators();
            if (_pos < _data.Length && (_data[_pos] == '0' || _data[_pos] == '1'))
                return _data[_pos++] == '1';
            throw new FormatException("Arc flag expected in path data.");
        }

        private double ReadNumber()
        {
            SkipSeparators();
            int begin = _pos;
            if (_pos < _data.Length && (_data[_pos] == '+' || _data[_pos] == '-'))
                _pos++;
            bool dot = false;
            while (_pos < _data.Length && (char.IsDigit(_data[_pos]) || (_data[_pos] == '.' && !dot)))
                dot |= _data[_pos++] == '.';
            if (_pos < _data.Length && (_data[_pos] == 'e' || _data[_pos] == 'E'))
            {
                _pos++;
                if (_pos < _data.Length && (_data[_pos] == '+' || _data[_pos] == '-'))
                    _pos++;
                while (_pos < _data.Length && char.IsDigit(_data[_pos]))
                    _pos++;
            }
            if (!double.TryParse(_data.Substring(begin, _pos - begin), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                throw new FormatException($"Number expected in path data at {begin}.");
            return value;
        }

        private void SkipSeparators()
        {
            while (_pos < _data.Length && (char.IsWhiteSpace(_data[_pos]) || _data[_pos] == ','))
                _pos++;
        }
    }
}
