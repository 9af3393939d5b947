// Stand-in for ModernHttpClient (no registry serves it): the native handler hands every request on to HttpClientHandler.
using System.Net.Http;

namespace ModernHttpClient
{
	public class NativeMessageHandler : HttpClientHandler
	{
		public NativeMessageHandler() { }

		public NativeMessageHandler(bool throwOnCaptiveNetwork, bool customSSLVerification)
		{
			ThrowOnCaptiveNetwork = throwOnCaptiveNetwork;
			CustomSSLVerification = customSSLVerification;
		}

		public bool ThrowOnCaptiveNetwork { get; private set; }

		public bool CustomSSLVerification { get; private set; }
	}
}
