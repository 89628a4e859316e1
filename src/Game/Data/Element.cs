using System;

namespace Game.Data
{
	/// <summary>
	/// 元素接口
	/// 支持IEquatable
	/// </summary>
	[Serializable]
	public class Element : IEquatable<Element>
	{
		public Element()
		{
		}

		/// <summary>
		/// 编号
		/// </summary>
		public Int16 Id 
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// 名称
		/// </summary>
        public String Name 
		{
			get { return name; }
			set { name = value; }
		}

		public bool Equals(Element other)
		{
			// Two elements are equal when their runtime type and Id match, so a City and a General
			// with the same Id are not equal.
			return GetType() == other.GetType() && Id == other.Id;
		}

		public static bool operator ==(Element lhs, Element rhs)
		{
			// The reference checks come first, so comparing with null does not call Equals.
			if (ReferenceEquals(lhs, rhs))
			{
				return true;
			}
			if (ReferenceEquals(lhs, null) || ReferenceEquals(rhs, null))
			{
				return false;
			}
			return lhs.Equals(rhs);
		}

		public static bool operator !=(Element lhs, Element rhs)
		{
			return !(lhs == rhs);
		}

		public override int GetHashCode()
		{
			// Built from what Equals compares, so equal elements share a hash code.
			return GetType().GetHashCode() ^ Id;
		}

		public override bool Equals(object obj)
		{
			return obj is Element ? this.Equals((Element)obj) : false;
		}

		private Int16 id;
		private string name;
	}
}
