// Stand-in for HandyControl: maps the library's XAML namespace to the namespace whose controls the
// views name with the hc: prefix.
using System.Windows.Markup;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]
