/*
 * Holds the server's photo book list together with the user's point balance. For each book,
 * derives display state from its pages, the global backend status and the user's points. Page
 * validity drives most of it: AllPagesDone, StatusText, StatusTextOverView, PercentageDone and the
 * order button color all test IsValid on Pages. PointsLimit and the BuyProductsWithMoneyFunction
 * flag decide whether points must cover the price. BrivanoPoints and UserCountry are JsonIgnore,
 * so deserialization leaves them at zero and the enum default; callers set them before the derived
 * properties are read. DownloadImagesNeeded checks the private media folder for page images that
 * are missing locally.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using GarriTix.Helpers;
using GarriTix.Models;
using GarriTix.Models.Local;
using GarriTix.Resources.Translations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using EvriLia.Maui.Resources.Theming;
using EvriLia.Shared;

namespace GarriTix.Services.ApiService.Models
{
    public class PhotoBooksV2Response
    {
        public int PointBalance { get; set; }

        public List<PhotoBookV2> PhotoBooks { get; set; }

        public PhotoBooksV2Response()
        {
            // PhotoBooks starts as an empty list, so a response without books can be enumerated
            // without a null check.
            PhotoBooks = new List<PhotoBookV2>();
        }
    }

    public class PhotoBookV2 : ObservableObject
    {
        public int PhotoBookId { get; set; }
        public DateTime? LastModifiedDate { get; set; }
        public bool HasPlacedOrder { get; set; }

        public BookTemplateType BookTemplateType { get; set; }
        public ProductType ProductType
        {
            get
            {
                // Only NameTagStandard gives NameTag. Both photobook templates, and any template
                // value not listed, fall to Photobook.
                switch (BookTemplateType)
                {
                    case BookTemplateType.PhotobookGeneric:
                    case BookTemplateType.PhotobookStandard:
                        return ProductType.Photobook;
                    case BookTemplateType.NameTagStandard:
                        return ProductType.NameTag;
                    default:
                        return ProductType.Photobook;
                }
            }
        }
        [JsonIgnore]
        public Thickness MarginFlexLayout
        {
            get
            {
                // Thickness takes left, top, right, bottom. The generic template gets the wider 8
                // gap on its left; every other template gets it on the right.
                if (BookTemplateType == BookTemplateType.PhotobookGeneric)
                {
                    return new Thickness(8, 4, 4, 4);
                }
                else
                {
                    return new Thickness(4, 4, 8, 4);
                }
                
            }
        }
        /// <summary>
        /// Unlike most members here, the thumbnail size properties raise change notifications, so
        /// bound views update when they are assigned after binding.
        /// </summary>
        private double thumbnailWidth = 0;
        [JsonIgnore]
        public double ThumbnailWidth
        {
            get
            {
                return thumbnailWidth;
            }
            set
            {
                SetProperty(ref thumbnailWidth, value);
            }
        }
        private double thumbnailHeight = 0;
        [JsonIgnore]
        public double ThumbnailHeight
        {
            get
            {
                return thumbnailHeight;
            }
            set
            {
                SetProperty(ref thumbnailHeight, value);
            }
        }

        [JsonIgnore]
        public int BrivanoPoints { get; set; } = 0;

        [JsonIgnore]
        public string Title
        {
            get
            {
                // Takes the title of the first page that is a front cover or a 30x13 name tag.
                // Returns an empty string when there is no such page or its Title is null.
                return Pages.FirstOrDefault(x => x.PageTemplateType == PageTemplateType.CoverFront || x.PageTemplateType == PageTemplateType.NameTag30X13)?.Title ?? "";
            }
        }


        [JsonIgnore]
        public Color OrderButtonBgkColor
        {
            get
            {
                // Shows the primary color when the book can be ordered and gray otherwise. See
                // AllPagesDoneAndEnoughPoints for when money purchase removes the points
                // condition.
                if (AllPagesDoneAndEnoughPoints)
                {
                    return AppColors.Primary500Color;
                }
                return AppColors.Gray700Color;
            }
        }
        [JsonIgnore]
        public FormattedString PointsStatusText
        {
            get
            {
                // Builds two lines: the user's BrivanoPoints, then the PointsLimit price. Each
                // number is in the bold font, and auto-scaling is off so the 14-point size stays
                // fixed.
                var retVal = new FormattedString()
                {

                    Spans = {
                            new Span
                        {

                            Text = $"{AppResources.You_Have} ",
                            FontFamily = "NormalFont",
                            TextColor = AppColors.Gray900Color,
                            FontSize = 14,
                            FontAutoScalingEnabled = false,
                        },
                        new Span
                        {

                            FontAutoScalingEnabled = false,
                            Text = $"{BrivanoPoints} {AppResources.Brivano_Points}{System.Environment.NewLine}",
                            FontFamily = "BoldFont",
                            TextColor = AppColors.Gray900Color,
                            FontSize = 14,
                        },
                        new Span
                        {

                            FontAutoScalingEnabled = false,
                            Text = $"{AppResources.You_Can_Order_A_Book_For} ",
                            FontFamily = "NormalFont",
                            TextColor = AppColors.Gray900Color,
                            FontSize = 14,
                        },
                        new Span
                        {
                            FontAutoScalingEnabled = false,
                            Text = $"{PointsLimit} {AppResources.Brivano_Points}{System.Environment.NewLine}",
                            FontFamily = "BoldFont",
                            TextColor = AppColors.Gray900Color,
                            FontSize = 14,
                        } }
                };

                   
                return retVal;
            }
        }

        [JsonIgnore]
        public bool BuyProductsWithMoney
        {
            get
            {                
                // Casts the backend's module bitmask to ModulesAndFunctions and tests one flag.
                // This getter requires BramezoGlobals.BackendStatus to be set, since it reads the
                // status without a null check.
                if (((ModulesAndFunctions)BramezoGlobals.BackendStatus.ModulesAndFunctions)
                    .HasFlag(ModulesAndFunctions.BuyProductsWithMoneyFunction))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        [JsonIgnore]
        public string PointsAndMoneyTitle
        {
            get
            {                
                if(((ModulesAndFunctions)BramezoGlobals.BackendStatus.ModulesAndFunctions)
                    .HasFlag(ModulesAndFunctions.BuyProductsWithMoneyFunction))
                    {
                    // With money purchase enabled, the title shows both the points price and
                    // PhotobookPriceKr; otherwise it shows only the points price. Both read
                    // PhotobookPrice directly rather than PointsLimit, so the 3500 fallback does
                    // not apply here.
                    return string.Format(AppResources.Nr_Points_Or_Nr_Money, BramezoGlobals.BackendStatus.PhotobookPrice, BramezoGlobals.BackendStatus.PhotobookPriceKr);
                }
                else
                {
                    return string.Format(AppResources.Nr_Points, BramezoGlobals.BackendStatus.PhotobookPrice);
                }
            }
        }

        [JsonIgnore]
        public FormattedString StatusText
        {
            get
            {
                // The cases are checked in order and the first match wins: an ordered book, then
                // unfinished pages, then money purchase, then the comparison of points with the
                // limit.
                if (HasPlacedOrder)
                {
                    return new FormattedString()
                    {
                        Spans = { new Span
                        {
                            Text = $"{AppResources.The_Photo_Book_Has_Been_Ordered}{System.Environment.NewLine}",
                            FontFamily = "NormalFont",
                            TextColor = AppColors.Primary500Color,
                            FontSize = 17,
                            FontAutoScalingEnabled = false,
                        },
                        new Span
                        {
                            Text = $"{AppResources.You_Cannot_Make_Changes_To_Photo_Books_And_More}",
                            FontFamily = "NormalFont",
                            FontSize = 17,
                            FontAutoScalingEnabled = false,
                        } }
                    };
                }
                if (Pages.Any(x => !x.IsValid))
                {
                    // Counts the pages that are not valid; for example, 2 invalid pages out of 24
                    // puts 2 into the localized message.
                    var nr = Pages.Where(x => !x.IsValid).Count();
                    return new FormattedString()
                    {
                        Spans = { new Span
                        {
                            Text = String.Format(AppResources.You_Have_Nr_Pages_Left_To_Complete_Before_You_Can_Order_the_Book,nr),
                            FontFamily = "NormalFont",
                            TextColor = AppColors.Gray900Color,
                            FontSize = 17,
                            FontAutoScalingEnabled = false,
                        } }
                    };
                }

                // When money purchase is on, any complete book counts as orderable, so the points
                // comparisons below are never reached.
                if(BuyProductsWithMoney)
                {
                    return new FormattedString()
                    {
                        Spans = { new Span
                        {
                            Text = $"{AppResources.The_Photo_Book_Is_Ready_To_Be_Ordered}{System.Environment.NewLine}",
                            FontFamily = "NormalFont",
                            TextColor = AppColors.BlackColor,
                            FontSize = 14,
                            FontAutoScalingEnabled = false,
                        },
                        new Span
                        {
                            Text = $"{String.Format(AppResources.Nr_Points_Or_Nr_Money,PointsLimit, BramezoGlobals.BackendStatus.PhotobookPriceKr.ToString())}",
                            FontFamily = "NormalFont",
                            TextColor = AppColors.Primary500Color,
                            FontSize = 14,
                            FontAutoScalingEnabled = false,
                        } }
                    };

                }

                // When the balance is short of the price, this repeats the two-line balance and
                // price text of PointsStatusText at size 17.
                if (Pages.All(x => x.IsValid) && BrivanoPoints < PointsLimit)
                {
                    return new FormattedString()
                    {
                        Spans = {
                            new Span
                        {

                            Text = $"{AppResources.You_Have} ",
                            FontFamily = "NormalFont",
                            TextColor = AppColors.Gray900Color,
                            FontSize = 17,
                            FontAutoScalingEnabled = false,
                        },
                        new Span
                        {

                            FontAutoScalingEnabled = false,
                            Text = $"{BrivanoPoints} {AppResources.Brivano_Points}{System.Environment.NewLine}",
                            FontFamily = "BoldFont",
                            TextColor = AppColors.Gray900Color,
                            FontSize = 17,
                        },
                        new Span
                        {

                            FontAutoScalingEnabled = false,
                            Text = $"{AppResources.You_Can_Order_A_Book_For} ",
                            FontFamily = "NormalFont",
                            TextColor = AppColors.Gray900Color,
                            FontSize = 17,
                        },
                        new Span
                        {
                            FontAutoScalingEnabled = false,
                            Text = $"{PointsLimit} {AppResources.Brivano_Points}{System.Environment.NewLine}",
                            FontFamily = "BoldFont",
                            TextColor = AppColors.Gray900Color,
                            FontSize = 17,
                        } }
                    };
                }

                // Needs strictly more points than the limit. With BrivanoPoints equal to
                // PointsLimit, for example 3500 and 3500, none of the remaining branches match, so
                // the empty result at the end is returned.
                if (Pages.All(x => x.IsValid) && BrivanoPoints > PointsLimit)
                {
                    return new FormattedString()
                    {
                        Spans = { new Span
                        {
                            Text = $"{string.Format( AppResources.You_Have_Brivano_Points_You_Can_Order_A_Photo_Book_For_Brivano_Points
                            ,BrivanoPoints
                            ,PointsLimit)}",
                            FontFamily = "NormalFont",
                            TextColor = AppColors.BlackColor,
                            FontSize = 17,
                            FontAutoScalingEnabled = false,
                        } }
                    };
                }

                if (Pages.All(x => x.IsValid) && BrivanoPoints < PointsLimit)
                {
                    return new FormattedString()
                    {
                        Spans = { new Span
                        {
                            Text = $"{String.Format( AppResources.You_Have_Points_Brivano_Points_To_Order_A_Photo_Book_You_Need_To_Collect_At_Least_Points_Brivano_Points           
                                ,BrivanoPoints
                                ,PointsLimit) }",
                            FontFamily = "NormalFont",
                            TextColor = AppColors.BlackColor,
                            FontSize = 17,
                            FontAutoScalingEnabled = false,
                        } }
                    };
                }




                // An empty string converts implicitly to an empty FormattedString, so the label
                // shows no text.
                return string.Empty;
            }
        }

        [JsonIgnore]
        public string StatusTextOverView
        {
            get
            {
                // A book is reported as ordered only when every page is also valid. An ordered
                // book with an invalid page falls through to the page count below.
                if (Pages.All(x => x.IsValid) && HasPlacedOrder)
                {
                    return $"{AppResources.The_Photo_Book_Has_Been_Ordered}";
                }
                if (Pages.All(x => x.IsValid))
                {
                    return AppResources.The_Photo_Book_Is_Ready_To_Be_Ordered;
                }
                // EmptyPage pages are left out of both counts; for example, 20 valid pages out of
                // 24 non-empty ones gives 20 and 24.
                var nrPagesDone = Pages.Where(x => x.IsValid && x.PageTemplateType != PageTemplateType.EmptyPage).Count();
                var nrPages = Pages.Where(x => x.PageTemplateType != PageTemplateType.EmptyPage).Count();
                return string.Format(AppResources.Number_Of_Number_Pages_Are_Complete, nrPagesDone, nrPages);
                
            }
        }



        [JsonIgnore]
        public string FirstPageImage
        {
            get
            {
                // Picks the first page with a non-empty thumbnail cache name. Otherwise it returns
                // the name of an embedded cover image, so the result is either a cache file name
                // or an embedded resource name.
                var page = Pages.FirstOrDefault(x => x.PageThumbnailCacheName != string.Empty && x.PageThumbnailCacheName != null);
                if (page == null)
                {
                    return "GarriTix.Resources.EmbeddedImages.photopage_coverfront.jpeg";
                }
                return page.PageThumbnailCacheName;
            }
        }

        [JsonIgnore]
        public CountryEnum UserCountry { get; set; }

        [JsonIgnore]
        public string ProductTypeImage
        {
            get
            {
                // For photobooks, the image is chosen by country, and any unlisted country gets
                // the _se image. Every other product type gets the name-tag image whatever the
                // country.
                if (ProductType == ProductType.Photobook)
                {
                    switch(UserCountry)
                    {
                        case CountryEnum.Norway:
                            return "GarriTix.Resources.EmbeddedImages.fotobok_product_no.jpg";
                        case CountryEnum.Denmark:
                            return "GarriTix.Resources.EmbeddedImages.fotobok_product_dk.jpg";
                        case CountryEnum.Finland:
                            return "GarriTix.Resources.EmbeddedImages.fotobok_product_fi.jpg";
                        default:
                            return "GarriTix.Resources.EmbeddedImages.fotobok_product_se.jpg";
                    }
                    
                }
                return "GarriTix.Resources.EmbeddedImages.nametags_se.jpg";


            }
        }

        [JsonIgnore]
        public bool AllPagesDoneAndEnoughPoints
        {
            get
            {
                // When money purchase is enabled, only page completion matters. Otherwise points
                // must reach PointsLimit: 3500 points against a 3500 limit counts as enough. A
                // null BackendStatus takes the points path.
                if (BramezoGlobals.BackendStatus != null && ((ModulesAndFunctions)BramezoGlobals.BackendStatus.ModulesAndFunctions).HasFlag(ModulesAndFunctions.BuyProductsWithMoneyFunction))
                {
                    return Pages.All(x => x.IsValid);
                }
                else
                {
                    return Pages.All(x => x.IsValid) && !(BrivanoPoints < PointsLimit);
                }
            }
        }

        [JsonIgnore]
        public int PointsLimit
        {
            get
            {
                // A missing BackendStatus, or a price of 0, falls back to the fixed 3500.
                if (BramezoGlobals.BackendStatus != null && BramezoGlobals.BackendStatus.PhotobookPrice != 0)
                {
                    return BramezoGlobals.BackendStatus.PhotobookPrice;
                }
                return 3500;
            }
        }

        [JsonIgnore]
        public bool AllPagesDone
        {
            get
            {
                return Pages.All(x => x.IsValid);
            }
        }

        [JsonIgnore]
        public bool OkMakeCopy
        {
            get
            {
                // Copying is allowed once every page is valid or after an order has been placed.
                if (AllPagesDone || HasPlacedOrder)
                {
                    return true;
                }
                return false;
            }
        }


        [JsonIgnore]
        public string LastEditDateForPages
        {
            get
            {
                // Max over nullable dates skips nulls. It returns null only when no page has a
                // date, and also returns null, rather than throwing, when Pages is empty.
                DateTime? maxDate = Pages.Max(x => x.LastModifiedDate);
                if(maxDate.HasValue )
                { 
                    // The date uses the day and full month name, followed by the short time, both
                    // in the current culture.
                    return string.Format(AppResources.Last_Saved_TimeStamp, $"{maxDate.Value.ToString("dd MMMM")} {maxDate.Value.ToShortTimeString()}");
                }
                return "";
            }
        }

        [JsonIgnore]
        public float PercentageDone
        {
            get{
                // nrpages is a float so the division below is not integer division; for example, 6
                // valid of 24 pages gives 0.25 * 100 = 25.
                float nrpages = Pages.Where(x => x.IsValid).Count();

                // This also covers an empty Pages list, which would otherwise compute 0/0 and give
                // NaN.
                if (nrpages == 0)
                {
                    return 0;
                }

                return (nrpages / Pages.Count) * 100;

            }
        }

        

        /// <summary>
        /// Pages starts empty, so with no pages every All check above is true and every Any check
        /// is false.
        /// </summary>
        public List<PhotoBookPageV2> Pages { get; set; } = new List<PhotoBookPageV2>();

        public string EditAction { get; set; } = "";


        /// <summary>
        /// Returns a tuple: whether any image is missing, how many pages need it, and their indexes
        /// in Pages. The count and the list grow together, so the count always equals the list's
        /// length.
        /// </summary>
        public Tuple<bool, int, List<int>> DownloadImagesNeeded()
        {

            string privFolder = BramezoGlobals.PrivMediaFolder();

            bool hasImagesToDownload = false;
            int nrOfImages = 0;
            List<int> pageIndexList = new List<int>();
            for (var i = 0; i < Pages.Count(); i++)
            {
                // Only pages with both a server Image and a local ImageCacheName are checked.
                // Pages without an image are never reported.
                if (!string.IsNullOrEmpty(Pages[i].ImageCacheName) && !string.IsNullOrEmpty(Pages[i].Image))
                {
                    // A page is listed when either its full image or its thumbnail is absent from
                    // the private media folder. Each page is added at most once, even if both
                    // files are missing.
                    if (!File.Exists(Path.Combine(privFolder, Pages[i].ImageCacheName))
                        || !File.Exists(Path.Combine(privFolder, Pages[i].PageThumbnailCacheName)))
                    {
                        hasImagesToDownload = true;
                        pageIndexList.Add(i);
                        nrOfImages++;
                    }
                }
            }

            return new Tuple<bool, int, List<int>>(hasImagesToDownload, nrOfImages, pageIndexList);
        }

    }
}
