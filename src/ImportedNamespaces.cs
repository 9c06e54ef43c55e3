// Namespaces of the game's that some files import but that hold no type these scripts use.
namespace Cytera.Valrevex.Common { }
namespace Renronex { }
namespace MTools { }
namespace QuickButtonTutorial { }
namespace Assets.Code.UI.Panels { }
