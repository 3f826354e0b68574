namespace UnityGame.Core.UI
{
    /// <summary>
    /// Carries one value of any type to a popup.
    /// </summary>
    public class PopupParam
    {
        private object _Param;

        public PopupParam SetParam(object param)
        {
            _Param = param;
            return this;
        }

        /// <summary>
        /// Gives the default of T when the value is missing or of another type.
        /// </summary>
        public T GetParam<T>()
        {
            return _Param is T value ? value : default(T);
        }
    }
}
