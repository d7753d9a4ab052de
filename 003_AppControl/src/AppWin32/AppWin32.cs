// 只被 MyHighLowTextBar 引用的命名空间，其中不需要任何类型
namespace AppWin32
{
}
