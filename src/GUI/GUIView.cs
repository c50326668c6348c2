/*
 * Base for screens whose parts are shown and hidden together. Show and Hide act only when
 * visibility actually changes. They set the visible flag before calling showComponents or
 * hideComponents, so a repeated Show or Hide does nothing.
 */
namespace GUI
{
    internal abstract class GUIView
    {
        protected GUIController gui;
        protected bool visible;

        /* abstract methods */

        protected abstract void initializeComponents();
        protected abstract void showComponents();
        protected abstract void hideComponents();


        /*  constructor   */

        protected GUIView(GUIController gCtrl)
        {
            gui = gCtrl;
            visible = false;
        }


        /* public methods */
        public void Show()
        {
            if (!this.visible)
            {
                visible = true;
                this.showComponents();
            }
        }

        public void Hide()
        {
            if (this.visible)
            {
                visible = false;
                this.hideComponents();
            }
        }

        public bool isVisible()
        {
            return visible;
        }

    }
}
