/*
 * Enum holding two panel keys, SummerAb and UEAB.
 */
namespace IrasBasic {
	public enum FatKey
	{
		SummerAb,
		UEAB
	};

}
