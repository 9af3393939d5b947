/*
 * Builds a nested dictionary with seven fixed entries. Each entry maps the keys "l" and "w" to the
 * strings "true" or "false", not to booleans.
 */
using System.Collections.Generic;
using Android.Runtime;

namespace IrasBasic.Api
{
	[Preserve(AllMembers = true)]
	public class ObjektLizenzen : Dictionary<string, Dictionary<string, string>>
	{
		public ObjektLizenzen()
		{
			// Add throws ArgumentException on a repeated key, so each outer and inner key may be
			// added only once.
			Add ("al_dingsbums", new Dictionary<string, string>());
			this ["al_dingsbums"].Add ("l", "true");
			this ["al_dingsbums"].Add ("w", "true");

			Add ("al_meier", new Dictionary<string, string>());
			this ["al_meier"].Add ("l", "true");
			this ["al_meier"].Add ("w", "true");

			Add ("al_muster", new Dictionary<string, string>());
			this ["al_muster"].Add ("l", "true");
			this ["al_muster"].Add ("w", "true");

			Add ("al_test", new Dictionary<string, string>());
			this ["al_test"].Add ("l", "true");
			this ["al_test"].Add ("w", "true");

			Add ("al_wdh", new Dictionary<string, string>());
			this ["al_wdh"].Add ("l", "true");
			this ["al_wdh"].Add ("w", "true");

			// The two BMZ entries differ from the five above by having "w" set to "false".
			Add ("BMZ_1_1_0", new Dictionary<string, string>());
			this ["BMZ_1_1_0"].Add ("l", "true");
			this ["BMZ_1_1_0"].Add ("w", "false");

			Add ("BMZ_1_1_127", new Dictionary<string, string>());
			this ["BMZ_1_1_127"].Add ("l", "true");
			this ["BMZ_1_1_127"].Add ("w", "false");

		}
	}
}
