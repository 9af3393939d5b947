/*
 * Holds fourteen integer and two string values as public static fields. They carry no logic,
 * default to 0 and null, and are shared process-wide.
 */
namespace IrasBasic
{
  sealed class StaticValues
  {
    public static int Value1;
    public static int Value2;
    public static int Value3;
    public static int Value4;
    public static int Value5;
    public static int Value6;
    public static int Value7;
    public static int Value8;
    public static int Value9;
    public static int Value10;
    public static int Value11;
    public static int Value12;
    public static int Value13;
    public static int Value14;
    public static string Text1;
    public static string Text2;
  }
}
