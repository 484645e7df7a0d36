/*
 * When the page appears, saves the name-tag template model and then refills the text-field lists
 * of five preview controls from it, so every preview holds the same fields.
 */
using System.Diagnostics;
using GarriTix.ViewModels;
using GarriTix.ViewModels.PhotoBook;
using Microsoft.Maui.Graphics.Platform;
using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;
using EvriLia.Maui.Interfaces;
using EvriLia.Maui.Views;
using static GarriTix.Constants;

namespace GarriTix.Views.PhotoBook;

public partial class MyProductsCreateTemplateView : TemplateBaseContentPage
{
    protected async override void OnAppearing()
    {
      base.OnAppearing();


      if ( this.ViewModel is CreateNameTagsTemplateModel templateModel )
      {
        // Save is awaited first, so the fields copied below are read only after saving completes.
        await templateModel.Save();


        if ( templateModel.textFields != null )
        {

          // Clearing first keeps repeated appearances from duplicating fields; when textFields is
          // null the previews keep their earlier contents.
          TemplateNameLabel.TextFields.Clear();
          TemplateQrCode.TextFields.Clear();
          TemplateFromLabel.TextFields.Clear();
          TemplateToLabel.TextFields.Clear();
          TemplateBirthday.TextFields.Clear();

          foreach ( var field in templateModel.textFields )
          {

            // Entries that are not TextField are skipped.
            if ( field is TextField textField )
            {
              TemplateNameLabel.TextFields.Add(textField);
              TemplateQrCode.TextFields.Add(textField);
              TemplateFromLabel.TextFields.Add(textField);
              TemplateToLabel.TextFields.Add(textField);
              TemplateBirthday.TextFields.Add(textField);

            }

          }

        }

      }
      else
      {
        // Fails only in debug builds; in release builds any other view model leaves the page
        // unchanged.
        Debug.Assert(false);
      }
    }
}
