/*
 * Delegate types for callbacks that pass a discriber_name, one of them with an object index.
 */
namespace NormeVia.DoingDiscriber
{
    public delegate void OnGetOutObject(string discriber_name, int object_index);

    /// <summary>
    /// 当test_window对话框关闭时触法的事件
    /// </summary>
    public delegate void OnRemoveDiscriber(string discriber_name);


}
