namespace A {
	/// <summary>
	/// Holds a media URL together with the box identifier of the server it belongs to.
	/// </summary>
	internal sealed class MediaUrl {
		public string Url;
		public string BoxIdentifier;
		public MediaUrl(string url,string boxIdentifier) {
			this.Url=url;
			this.BoxIdentifier=boxIdentifier;
		}
	}
}
