// Stand-in for the phone platform: the namespaces that TaoWP's files name only in using lines.
// An empty namespace does not travel in an assembly, so every project compiles this file in
// (Directory.Build.props links it).
namespace System.Windows.Ink { }
namespace System.Windows.Documents { }
namespace System.Windows.Media.Animation { }
namespace Microsoft.Phone.Tasks { }
namespace Microsoft.Phone.Info { }
