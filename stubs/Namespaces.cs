// Stand-in for namespaces the scripts name only in a `using` line and use nothing from (outside
// libraries and the publisher's plugin folders). Compiled into the Game assembly (linked from
// src/Game.csproj), since an empty namespace in another assembly is not visible.
namespace App.Model.DeltaDNA { }
namespace AssemblyCSharp { }
namespace Assets.Scripts.Managers { }
namespace BasicSerializer { }
namespace Boomlagoon.JSON { }
namespace Common.Schema { }
namespace CommonPlayerData { }
namespace CustomQos { }
namespace Dralara { }
namespace Events { }
namespace FullSerializer { }
namespace GameEvent { }
namespace I2.Loc { }
namespace Mono.Data.Sqlite { }
namespace Prime31 { }
namespace SIS { }
namespace Stores { }
namespace TabTale.UI.Styles.tab_buttons { }
namespace TabTale.Plugins.ServiceProxy { }
namespace TabTale.Plugins.Ilrd { }
namespace TabTale.Plugins.GameSparks { }
namespace TabTale.Plugins.DranoNex { }
