// Stand-in for OpenNETCF namespaces the project only imports; each needs one type to exist.
namespace OpenNETCF.WindowsCE { internal class Namespace { } }
namespace OpenNETCF.Drawing.Imaging { internal class Namespace { } }
namespace OpenNETCF.Runtime { internal class Namespace { } }
namespace OpenNETCF.WIN32 { internal class Namespace { } }
