// Stand-ins for plug-in namespaces that the files name in `using` lines but use nothing from (the
// HOTween tweens, the PoolManager pools, a log and store library, a Backend namespace). A namespace
// without types is not seen from another assembly, so each holds one internal, unused class.
namespace Holoville.HOTween.Core { class Namespace { } }
namespace Holoville.HOTween.Plugins { class Namespace { } }
namespace PathologicalGames { class Namespace { } }
namespace StsLog { class Namespace { } }
namespace Backend { class Namespace { } }
namespace Stores { class Namespace { } }
