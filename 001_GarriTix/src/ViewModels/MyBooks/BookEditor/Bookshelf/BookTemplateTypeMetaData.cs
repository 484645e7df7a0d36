/*
 * Holds the layout sizes for a book product: cover, front-and-back spread, page, spine and cut
 * margins. The constructor chooses them from the product type, the print size and the Billes flag.
 * Billes starts true and is turned off when the backend status flag
 * LatestAppVersionIsLaterThen4_0_12 is set, which switches photobooks to sizes that depend on the
 * print size.
 */
using GarriTix.Resources.Translations;
using GarriTix.Services;
using GarriTix.Services.ApiService.Models;
using EvriLia.Shared.Helpers;
using EvriLia.Shared;

namespace GarriTix.Services;

public class BookTemplateTypeMetaData
{
    public int TextMargin { get; set; } = 8;

    public int TextMarginFirst { get; set; } = 16;

    public int TextMarginBottom { get; set; } = 18;

    public bool Billes { get; set; } = true;

    public BookTemplateTypeMetaData(
      ProductType productType,
      PrintSize printSize,
      bool showCutMargin = false)
    {
        ShowCutMargin = false;
        if (BramezoGlobals.BackendStatus != null && BramezoGlobals.BackendStatus.LatestAppVersionIsLaterThen4_0_12)
            Billes = false;
        PrintSize = printSize;
        // Product types not listed here leave every size and margin at zero.
        switch (productType)
        {
            case ProductType.Photobook:
                // With Billes off and Standard print, the cover is 584 by 584, the spread is 1284
                // by 675 and the cover cut margin is 45; any other print size gives 782 by 782 and
                // 1680 by 873. With Billes on, the print size is ignored: 629 wide, 640 high, a
                // spread of 1241 by 640 and no cover cut margin.
                CoverH = Billes ? 640f : (PrintSize == PrintSize.Standard ? 584f : 782f);
                CoverW = Billes ? 629f : (PrintSize == PrintSize.Standard ? 584f : 782f);
                CoverFrontAndBackW = Billes ? 1241f : (PrintSize == PrintSize.Standard ? 1284f : 1680f);
                CoverFrontAndBackH = Billes ? 640f : (PrintSize == PrintSize.Standard ? 675f : 873f);
                PrintPageCutMarginCover = Billes ? 0 : 45;
                PrintSpine = 26;
                PrintPageCutMargin = 9;
                PageH = 584f;
                PageW = 584f;
                break;
            case ProductType.NameTag:
                // Name tags use a single 300 by 130 face, with no spread, spine or cut margins.
                CoverH = 130f;
                CoverW = 300f;
                CoverFrontAndBackW = 0.0f;
                CoverFrontAndBackH = 0.0f;
                PrintPageCutMarginCover = 0;
                PrintSpine = 0;
                PrintPageCutMargin = 0;
                PageH = 130f;
                PageW = 300f;
                break;
        }
    }

    public float CoverFrontAndBackW { get; set; }

    public float CoverFrontAndBackH { get; set; }

    public float CoverH { get; set; }

    public float CoverW { get; set; }

    public float PageH { get; set; }

    public float PageW { get; set; }

    public int PrintPageCutMargin { get; set; }

    public int PrintPageCutMarginCover { get; set; }

    public int PrintSpine { get; set; }

    public PrintSize PrintSize { get; set; }

    public bool ShowCutMargin { get; set; }
}
