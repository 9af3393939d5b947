namespace A
{
	using System.Collections.Generic;

	/// <summary>
	/// Two-part key with value equality, used to group events by (BMZ, Gruppe) in GroupBy.
	/// </summary>
	internal class GroupKey<T1, T2>
	{
		private readonly T1 first;
		private readonly T2 second;

		internal GroupKey(T1 first, T2 second)
		{
			this.first = first;
			this.second = second;
		}

		public override bool Equals(object obj)
		{
			GroupKey<T1, T2> other = obj as GroupKey<T1, T2>;
			return other != null && other.GetType() == this.GetType()
				&& EqualityComparer<T1>.Default.Equals(this.first, other.first)
				&& EqualityComparer<T2>.Default.Equals(this.second, other.second);
		}

		public override int GetHashCode()
		{
			return EqualityComparer<T1>.Default.GetHashCode(this.first) * 31 + EqualityComparer<T2>.Default.GetHashCode(this.second);
		}
	}

	/// <summary>
	/// The same key under the name the revision overview uses.
	/// </summary>
	internal sealed class RevisionGroupKey<T1, T2> : GroupKey<T1, T2>
	{
		internal RevisionGroupKey(T1 first, T2 second) : base(first, second)
		{
		}
	}
}
