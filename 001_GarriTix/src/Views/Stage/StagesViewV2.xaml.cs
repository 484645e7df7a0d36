using GarriTix.ViewModels.Stage;
using EvriLia.Maui.Views;

namespace GarriTix.Views.Stage;

public partial class StagesViewV2 : BaseContentPage {
}
