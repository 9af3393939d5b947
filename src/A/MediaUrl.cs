namespace A {
	/// <summary>
	/// Holds a media URL (Url) together with the box identifier of the server it belongs to (BoxIdentifier).
	/// </summary>
	internal sealed class MediaUrl {
		public string Url;
		public string BoxIdentifier;
		public MediaUrl(string c,string d) {
			this.Url=c;
			this.BoxIdentifier=d;
		}
	}
}
