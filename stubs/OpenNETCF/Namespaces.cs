// Stand-in for OpenNETCF namespaces the project only imports; each needs one type to exist.
namespace OpenNETCF.WindowsCE { internal class Namespace { } }
namespace OpenNETCF.WindowsCE.Forms { internal class Namespace { } }
namespace OpenNETCF.IO.Ports { internal class Namespace { } }
namespace OpenNETCF.Drawing.Imaging { internal class Namespace { } }
namespace OpenNETCF.Threading { internal class Namespace { } }
namespace OpenNETCF.Runtime { internal class Namespace { } }
namespace OpenNETCF.WIN32 { internal class Namespace { } }
namespace OpenNETCF.ComponentModel { internal class Namespace { } }
