// Namespaces that files import while using nothing from them (PrintViewModelBase.cs,
// PDFPrintViewModel.cs, TipMessageControl.xaml.cs): each needs one type to exist.
namespace PDFConverter.Category { internal static class NamespaceMarker { } }
namespace PDFConverter.Utility { internal static class NamespaceMarker { } }
namespace PDFConverter.Win32Api { internal static class NamespaceMarker { } }
namespace PDFConverter.Tool.MessageWindow { internal static class NamespaceMarker { } }
namespace PDFConverter.Model { internal static class NamespaceMarker { } }
namespace PDFConverter.Extensions { internal static class NamespaceMarker { } }
