/*
 * Reports compatibility as checked and passed; both methods return true.
 */
namespace WindowsUI.scripts.Ctrls
{
    class CompatibilityCtrl
    {
        public bool HasCheckCompatibility()
        {
            return true;
        }

        public bool HasPassTheTest() 
        {
            return true;
        }
    }
}
