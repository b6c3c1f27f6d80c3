/*
 * Wraps a System.Guid in an immutable reference type. Equality, hash code and text all come from
 * the wrapped value, so two CGuid objects holding the same Guid compare equal and can share a hash
 * key. Constructors forward to the matching Guid constructors. Conversion to Guid is implicit and
 * conversion from Guid is explicit.
 */
using System;

namespace DalreVia
{
	public sealed class CGuid
	{
		private readonly Guid m_Guid;
		
		// Constructores
		public CGuid(Guid g)
		{
			m_Guid = g;
		}

		public CGuid(CGuid g)
		{
			m_Guid = g.m_Guid;
		}
		
		public CGuid(Int32 a, Int16 b, Int16 c, Byte d, Byte e, Byte f, Byte g, Byte h, Byte i, Byte j, Byte k)
		{
			m_Guid = new Guid(a, b, c, d, e, f, g, h, i, j, k);
		}
		
		public CGuid(Int32 a, Int16 b, Int16 c, Byte[] d)
		{
			m_Guid = new Guid(a, b, c, d);
		}
		
		public CGuid(String s)
		{
			m_Guid = new Guid(s);
		}
		
		public CGuid(UInt32 a, UInt16 b, UInt16 c, Byte d, Byte e, Byte f, Byte g, Byte h, Byte i, Byte j, Byte k)
		{
			m_Guid = new Guid(a, b, c, d, e, f, g, h, i, j, k);
		}
		
		public CGuid(Byte[] b)
		{
			m_Guid = new Guid(b);
		}

		/// <summary>
		/// Ignores this instance's value and wraps a freshly generated Guid.
		/// </summary>
		public CGuid NewGuid()
		{
			return new CGuid(Guid.NewGuid());
		}
		
		// Operadores
		public static implicit operator Guid(CGuid cg)
		{
			return cg.m_Guid;
		}
		
		public static explicit operator CGuid(Guid g)
		{
			return new CGuid(g);
		}

		public static bool operator ==(CGuid g1, CGuid g2)
		{
			// Object.Equals gives true for two nulls and false when only one is null; otherwise it
			// calls the Equals override below.
			return Object.Equals(g1, g2);
		}
		
		public static bool operator !=(CGuid g1, CGuid g2)
		{
			return !(g1 == g2);
		}

		// Métodos
		public override bool Equals(Object obj)
		{
			if(obj is CGuid)
			{
				CGuid x = (CGuid)obj;

				if(x.m_Guid == m_Guid)
				{
					return true;
				}
			}

			return false;
		}

		public override Int32 GetHashCode()
		{
			return m_Guid.GetHashCode();
		}

		public override String ToString()
		{
			return m_Guid.ToString();
		}
	}
}
