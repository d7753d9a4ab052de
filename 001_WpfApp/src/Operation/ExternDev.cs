// 只被 DevDataOpr 的 using 引用、没有类型的命名空间
namespace DevOperate.ExternDev
{
}
