// Stand-in for the obfuscator's store of hidden strings and numbers, which is not in the source.
// It decodes nothing: every lookup returns its own key (n.ToString() for strings, n for numbers).
namespace A {
	internal static class HI {
		internal static string C(int n) { return n.ToString(); }
	}

	internal static class II {
		internal static int C(int n) { return n; }
		internal static float E(int n) { return n; }
		internal static double F(int n) { return n; }
	}
}

// The same stand-in under the clear names that some callers use.
namespace IrasBasic {
	internal static class StringTable {
		internal static string Get(int n) { return A.HI.C(n); }
	}

	internal static class IntConstants {
		internal static int Get(int n) { return A.II.C(n); }
	}
}
