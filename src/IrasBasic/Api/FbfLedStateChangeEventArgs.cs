/*
 * Carries a snapshot of FBF LED and key states for an event handler: six LED flags and five key
 * flags, each a plain boolean property. The copy constructor duplicates all eleven stored flags.
 * IsLedBetrieb is a constant and has no backing field.
 */
using System;
using Android.Runtime;

namespace IrasBasic.Api
{
  /// <summary>
  /// Preserve keeps all members from being removed by the Xamarin.Android linker, which matters
  /// when they are reached only through reflection.
  /// </summary>
  [Preserve (AllMembers = true)]
  public class FbfLedStateChangeEventArgs : EventArgs
  {
    #region Fields

    /// <summary>
    /// LED states, all false until set.
    /// </summary>
    private bool _ledLoeschanlageAusgelöst;
    private bool _ledAkkustischeSignaleAb;
    private bool _ledUeAb;
    private bool _ledUeAusgeloest;
    private bool _ledBrandfallsteuerungAb;
    private bool _ledRuecksetzen;
    
    /// <summary>
    /// Key states, kept apart from the LEDs and with the same default of false.
    /// </summary>
    private bool _keyUeAb;
    private bool _keyAkkustischeSignaleAb;
    private bool _keyBrandfallsteuerungAb;
    private bool _keyBmzRueckstellen;
    private bool _keyUePruefen;

    #endregion

	  public FbfLedStateChangeEventArgs()
    {
    }

    /// <summary>
    /// Copies through the properties, so old must not be null. The result is independent of old
    /// because every copied value is a boolean.
    /// </summary>
    public FbfLedStateChangeEventArgs (FbfLedStateChangeEventArgs old)
    {
      IsLedLoeschanlageAusgelöst = old.IsLedLoeschanlageAusgelöst;
      IsLedAkkustischeSignaleAb = old.IsLedAkkustischeSignaleAb;
      IsLedUeAb = old.IsLedUeAb;
      IsLedUeAusgeloest = old.IsLedUeAusgeloest;
      IsLedBrandfallsteuerungAb = old.IsLedBrandfallsteuerungAb;
      IsLedRuecksetzen = old.IsLedRuecksetzen;
      IsKeyUeAb = old.IsKeyUeAb;
      IsKeyAkkustischeSignaleAb = old.IsKeyAkkustischeSignaleAb;
      IsKeyBrandfallsteuerungAb = old.IsKeyBrandfallsteuerungAb;
      IsKeyBmzRueckstellen = old.IsKeyBmzRueckstellen;
      IsKeyUePruefen = old.IsKeyUePruefen;
    }

    /// <summary>
    /// Always false and has no setter, so copies and new instances report the same value.
    /// </summary>
    public bool IsLedBetrieb => false;

    public bool IsLedLoeschanlageAusgelöst { get { return _ledLoeschanlageAusgelöst; } set { _ledLoeschanlageAusgelöst = value; } }
    
    public bool IsLedAkkustischeSignaleAb {
      get { return _ledAkkustischeSignaleAb; } 
      set { _ledAkkustischeSignaleAb = value; } }

    public bool IsLedUeAb {
      get { return _ledUeAb; } 
      set { _ledUeAb = value; } }

    public bool IsLedUeAusgeloest {
      get { return _ledUeAusgeloest; } 
      set { _ledUeAusgeloest = value; } }

    public bool IsLedBrandfallsteuerungAb {
      get { return _ledBrandfallsteuerungAb; } 
      set { _ledBrandfallsteuerungAb = value; } }

    public bool IsLedRuecksetzen {
      get { return _ledRuecksetzen; } 
      set { _ledRuecksetzen = value; } }

    public bool IsKeyUeAb {
      get { return _keyUeAb; } 
      set { _keyUeAb = value; } }

    public bool IsKeyAkkustischeSignaleAb {
      get { return _keyAkkustischeSignaleAb; } 
      set { _keyAkkustischeSignaleAb = value; } }

    public bool IsKeyBrandfallsteuerungAb {
      get { return _keyBrandfallsteuerungAb; } 
      set { _keyBrandfallsteuerungAb = value; } }

    public bool IsKeyBmzRueckstellen {
      get { return _keyBmzRueckstellen; } 
      set { _keyBmzRueckstellen = value; } }

    public bool IsKeyUePruefen {
      get { return _keyUePruefen; } 
      set { _keyUePruefen = value; } }
  }
}
