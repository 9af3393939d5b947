namespace IrasBasic
{
    /// <summary>
    /// Reference to a media file on the box, as sent in the info answer (FIRMENLOGO):
    /// sk is the file's id, D its path relative to the box's address.
    /// </summary>
    internal sealed class MediaRefInfo
    {
        public int sk;
        public string D;
    }
}
