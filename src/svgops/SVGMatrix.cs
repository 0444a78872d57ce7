/*
 * A six-float value type compared field by field: ==, != and Equals all use the private exact
 * float comparison, and GetHashCode XORs the six field hashes.
 */
namespace Common.svgops
{
	public struct SVGMatrix
	{
		public float a, b, c, d, e, f;

		public SVGMatrix(float a, float b, float c, float d, float e, float f)
		{
			this.a = a;
			this.b = b;
			this.c = c;
			this.d = d;
			this.e = e;
			this.f = f;
		}

		public static bool operator ==(SVGMatrix x, SVGMatrix y)
		{
			return Equals(x, y);
		}

		public override int GetHashCode()
		{
			return (a.GetHashCode() ^ 
					b.GetHashCode() ^
					c.GetHashCode() ^
					d.GetHashCode() ^
					e.GetHashCode() ^
					f.GetHashCode());
		}
	
		public override bool Equals(object obj)
		{
			// The object must be an SVGMatrix: unboxing null throws NullReferenceException, and
			// any other type throws InvalidCastException.
			return Equals(this, (SVGMatrix)obj);
		}

		private static bool Equals(SVGMatrix x, SVGMatrix y)
		{
			bool value = false;
			// Uses exact float equality, so a field that is NaN never compares equal.
			if(x.a == y.a &&
				x.b == y.b &&
				x.c == y.c &&
				x.d == y.d &&
				x.e == y.e &&
				x.f == y.f)
			{
				value = true;
			}
			return value;
		}

		public static bool operator !=(SVGMatrix x, SVGMatrix y)
		{
			return !Equals(x, y);
		}
	}
}
