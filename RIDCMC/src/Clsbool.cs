/*
 * Wraps a bool so that every assignment to Value raises ValueChanged, even when the new value
 * equals the old one. The separate led field is a plain flag that raises nothing.
 */
using System;
namespace RIDCMC
{
    public class Clsbool
    {
        private bool blValue;
        //定义一个事件，响应属性值改变的情况
        public event EventHandler ValueChanged;
        //属性值改变时要进行的操作
        public bool Value
        {
            get { return blValue; }
            set
            {
                blValue = value;
                OnValueChange();
            }
        }
        //触发属性值改变的事件方法
        private void OnValueChange()
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, null);
            }
        }
        public bool led = false;
    }
}
