// Stand-in for OpenNETCF.MathEx: the functions the project calls, forwarded to System.Math.
using System;

namespace OpenNETCF
{
	public static class MathEx
	{
		public const double PI = Math.PI;
		public const double E = Math.E;

		public static double Pow(double x, double y) { return Math.Pow(x, y); }
		public static double Log10(double x) { return Math.Log10(x); }
		public static double Log(double x) { return Math.Log(x); }
		public static double Cos(double x) { return Math.Cos(x); }
		public static double Sin(double x) { return Math.Sin(x); }
		public static double Tan(double x) { return Math.Tan(x); }
		public static double Cosh(double x) { return Math.Cosh(x); }
		public static double Sinh(double x) { return Math.Sinh(x); }
		public static double Tanh(double x) { return Math.Tanh(x); }
		public static double Exp(double x) { return Math.Exp(x); }
		public static decimal Abs(decimal x) { return Math.Abs(x); }
		public static double Sqrt(double x) { return Math.Sqrt(x); }
		public static double Round(double x) { return Math.Round(x); }
		public static double Round(double x, int digits) { return Math.Round(x, digits); }
		public static double Atan(double x) { return Math.Atan(x); }
		public static double Acos(double x) { return Math.Acos(x); }
		public static double Asin(double x) { return Math.Asin(x); }
	}
}
