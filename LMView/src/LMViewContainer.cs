/*
 * Keeps one shared LMView in a static field; Get returns null until Set runs.
 */
namespace LMView
{
    public class LMViewContainer
    {
        private static LMView objLMView = null;

        public static void Set(LMView lmView)
        {
            objLMView = lmView;
        }

        public static LMView Get()
        {
            return objLMView;
        }
    }
}
