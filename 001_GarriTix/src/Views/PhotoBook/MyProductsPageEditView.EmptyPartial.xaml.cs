using GarriTix.BusinessLayer.UtilityBll;
using GarriTix.Resources.Translations;
using GarriTix.Services.ApiService.Models;
using GarriTix.Utilities;
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui.Platform;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsPageEditView : EvriLia.Maui.Views.BaseContentPage
{
}	
