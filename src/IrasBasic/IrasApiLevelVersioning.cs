/*
 * Holds one public static integer that is zero until some code assigns it.
 */
namespace IrasBasic
{
    public class IrasApiLevelVersioning
    {
        public static int FILTER_APIVERSION;
    }
}
