namespace ZalnoBex.SBConV1
{
    /// <summary>
    /// This is a simple value object that represents each and every mouse button assignment.
    /// </summary>
    public class MouseButtonAssignment
    {
        #region Properties

        /// <summary>
        /// Gets or sets the mouse button.
        /// </summary>
        public CTHIDRpALibrary.CTMOUSE_ButtonIndex mouseBtn { get; set; }


        
        /// <summary>
        /// Stored as given; nothing here checks it against keyAssignment or mouseBtn.
        /// </summary>
        public string keyName { get; set; }


        /// <summary>
        /// The Key Assignment code.
        /// </summary>
        public string keyAssignment { get; set; }

        #endregion
    }
}
