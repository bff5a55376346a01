namespace RollInTheHole_Vita
{
	/// <summary>
	/// A name and its value, as read from a strings file.
	/// </summary>
	public class k<T1, T2>
	{
		public T1 Name { get; private set; }
		public T2 Name2 { get; private set; }

		public k(T1 name, T2 name2)
		{
			Name = name;
			Name2 = name2;
		}
	}
}
