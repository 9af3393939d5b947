using NoRA.Helper;

namespace NoRA.Controller
{
    public partial class EventDisplayPrinter
    {
        /// <summary>
        /// Marks that an earlier event exists.
        /// </summary>
        private string arrowUp = Arrow.UP;

        /// <summary>
        /// Marks that a later event exists.
        /// </summary>
        private string arrowDown = Arrow.DOWN;

        private string blank = Arrow.SPACE;
    }

    public partial class MenuDisplayPrinter
    {
        /// <summary>
        /// Marks the first shown entry when entries above it are scrolled out.
        /// </summary>
        private string arrowUp = Arrow.UP;

        /// <summary>
        /// Marks the last shown entry when entries below it are scrolled out.
        /// </summary>
        private string arrowDown = Arrow.DOWN;

        /// <summary>
        /// Marks the selected entry.
        /// </summary>
        private string arrowLeft = Arrow.LEFT;

        private string blank = Arrow.SPACE;
    }
}
