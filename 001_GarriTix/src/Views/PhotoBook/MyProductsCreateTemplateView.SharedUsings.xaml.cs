using CommunityToolkit.Maui.Storage;
using GarriTix.ViewModels.PhotoBook;
using EvriLia;
using EvriLia.Maui.Views;
using EvriLia.Shared.Extensions;
using EvriLia.Shared.Helpers;
using EvriLia.Shared.Interfaces;
using EvriLia.Shared.Interfaces.Stores;
using EvriLia.Shared.Models;
using EvriLia.Shared.Models.Api.Requests.Products;
using EvriLia.Shared.Services;
using EvriLia.Shared.Stores;
using EvriLia.Shared.Utilities;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsCreateTemplateView : TemplateBaseContentPage
{
    
}
