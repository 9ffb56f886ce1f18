/*
 * Holds an object array fixed at construction and read through Args, plus a public ReturnValue
 * flag that any holder may set.
 */
namespace RALLANOR.CodePlus
{
    public class MultiThreadAction
    {
        #region 属性

        public object[] Args
        {
            get { return args; }
        }

        #endregion

        #region 字段

        private object[] args = null;

        public bool ReturnValue;

        #endregion

        public MultiThreadAction(object[] arg)
        {
            args = arg;
        }
    }
}
