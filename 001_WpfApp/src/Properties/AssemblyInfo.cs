using System.Runtime.CompilerServices;

// 测试程序集可调用 internal 类(AppCommon)
[assembly: InternalsVisibleTo("Tests")]
