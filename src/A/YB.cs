namespace A {
	/// <summary>
	/// Holds a media URL (C) together with the box identifier of the server it belongs to (D).
	/// </summary>
	internal sealed class YB {
		public string C;
		public string D;
		public YB(string c,string d) {
			this.C=c;
			this.D=d;
		}
	}
}
