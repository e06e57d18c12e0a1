using System;
using S3GLib.Enum;

namespace S3GLib.Point
{
    /// <summary>
    /// A value for each of the five axes X, Y, Z, A and B, indexed as AxisId orders them. The
    /// arithmetic works axis by axis and changes this point.
    /// </summary>
    public class Point5d
    {
        private double[] values = new double[5];

        public Point5d()
        {
        }

        public Point5d(double x, double y, double z, double a, double b)
        {
            values = new double[] { x, y, z, a, b };
        }

        public Point5d(Point5d p)
        {
            values = (double[])p.values.Clone();
        }

        public double x() { return values[0]; }
        public double y() { return values[1]; }
        public double z() { return values[2]; }
        public double a() { return values[3]; }
        public double b() { return values[4]; }

        public void setX(double value) { values[0] = value; }
        public void setY(double value) { values[1] = value; }
        public void setZ(double value) { values[2] = value; }
        public void setA(double value) { values[3] = value; }
        public void setB(double value) { values[4] = value; }

        public void setAxis(AxisId axis, double value)
        {
            values[(int)axis] = value;
        }

        /// <summary>
        /// 0 is X through 4 for B.
        /// </summary>
        public double get(int index)
        {
            return values[index];
        }

        public void sub(Point5d p)
        {
            for (int i = 0; i < 5; i++) values[i] -= p.values[i];
        }

        public void add(Point5d p)
        {
            for (int i = 0; i < 5; i++) values[i] += p.values[i];
        }

        public void absolute()
        {
            for (int i = 0; i < 5; i++) values[i] = Math.Abs(values[i]);
        }

        /// <summary>
        /// The length of the vector over all five axes.
        /// </summary>
        public double length()
        {
            double sum = 0;
            foreach (double v in values) sum += v * v;
            return Math.Sqrt(sum);
        }

        /// <summary>
        /// This becomes a times b, axis by axis.
        /// </summary>
        public void mul(Point5d a, Point5d b)
        {
            for (int i = 0; i < 5; i++) values[i] = a.values[i] * b.values[i];
        }

        /// <summary>
        /// This becomes a divided by b, axis by axis.
        /// </summary>
        public void div(Point5d a, Point5d b)
        {
            for (int i = 0; i < 5; i++) values[i] = a.values[i] / b.values[i];
        }

        public void round()
        {
            for (int i = 0; i < 5; i++) values[i] = Math.Round(values[i]);
        }

        /// <summary>
        /// Rounds each axis and leaves in excess what the rounding took off, so that a caller can
        /// carry it into the next value.
        /// </summary>
        public void round(Point5d excess)
        {
            for (int i = 0; i < 5; i++)
            {
                double rounded = Math.Round(values[i]);
                excess.values[i] = values[i] - rounded;
                values[i] = rounded;
            }
        }
    }
}
