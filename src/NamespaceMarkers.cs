// Namespaces of the program that its account and purchase screens import but from which they call
// nothing (VipPurchaseViewModel, VIPSEMProductsViewModel, ComplaintControl, App.xaml.cs). A
// namespace exists in an assembly only through a type, so each holds one empty internal marker.
namespace PDFConverter.AppBase { internal static class NamespaceMarker { } }
namespace PDFConverter.Views.SecondaryWindow.NetPay { internal static class NamespaceMarker { } }
namespace PDFConverter.Models.UploadDataModel { internal static class NamespaceMarker { } }
namespace PDFConverter.PdfActivity.Models { internal static class NamespaceMarker { } }
