namespace NoRA.Model
{
    /// <summary>
    /// One group of a grouping: the group's number and the list of its members.
    /// </summary>
    public class Gruppierung<K, L>
    {
        public Gruppierung(K nummer, L melderListe)
        {
            Nummer = nummer;
            MelderListe = melderListe;
        }

        public K Nummer { get; private set; }

        public L MelderListe { get; private set; }
    }
}
