// Namespaces the files import and use nothing from.
namespace WpfApp.Help { }
namespace WpfApp.UserControls { }
namespace WpfApp.Control.WaveForm { }
namespace Infrastructure { }
