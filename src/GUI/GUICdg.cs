namespace GUI
{
    /// <summary>
    /// CD+G picture: a panel whose pixels the graphic process paints from the CD+G packets sent
    /// through GraphicLib's CD+G ring. A view made from another GUICdg shows the same picture;
    /// its owner redraws it after the source changes.
    /// </summary>
    class GUICdg : GUIPanel
    {
        public GUICdg(GUIController gCtrl) : base(gCtrl)
        {
        }

        /// <summary>
        /// One packet: its instruction and its 16 data bytes.
        /// </summary>
        public void drawCdgInstruction(byte instruction, byte[] data)
        {
            graphic.drawCdgCommand(id, instruction, data);
        }
    }
}
