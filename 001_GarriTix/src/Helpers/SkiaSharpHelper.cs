/*
 * Supplies SkiaSharp fonts, paints and text routines for drawing themed text on a canvas.
 * Typefaces are read from embedded assembly resources on first use and cached in static fields.
 * The FontAndPaint methods pair one of those typefaces, sized by a caller's scale factor, with a
 * fill paint whose colour follows a ColorThemeType. GetTextAndEmojiLines wraps text to a pixel
 * width, and DrawText draws a string. Both rely on the same scan over grapheme clusters, which
 * splits text into runs the font can render and runs that need a fallback typeface from
 * SKFontManager. Widths come from HarfBuzz shaping or from SKFont.MeasureText, chosen by the
 * useHarfBuzz flag, so wrapping and drawing agree only when both get the same flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using HarfBuzzSharp;
using GarriTix.Services.ApiService.Models;
using SkiaSharp;
using SkiaSharp.HarfBuzz;
using SkiaSharp.Views.Maui;
using EvriLia.Maui.Resources.Theming;

namespace GarriTix.Helpers
{
    public static class SkiaSharpHelper
    {

        // The font files are not in the repository: a missing embedded font falls back to the system's default typeface.
        private static SKTypeface EmbeddedTypeface(string name) => typeof(SkiaSharpHelper).GetTypeInfo().Assembly.GetManifestResourceStream(name) is { } stream ? SKTypeface.FromStream(stream) : SKTypeface.Default;

        /// <summary>
        /// Each typeface field starts null and is set on the first read of its property through
        /// ??=, after which later reads reuse the cached typeface; a missing resource caches
        /// SKTypeface.Default the same way.
        /// </summary>
        [AllowNull, MaybeNull]
        private static SKTypeface _outfitRegular;
        public static SKTypeface OutfitRegular => _outfitRegular ??= EmbeddedTypeface("GarriTix.Resources.Fonts.outfitregular.ttf");


        [AllowNull, MaybeNull]
        private static SKTypeface _outfitSemiBold;
        public static SKTypeface OutfitSemiBold => _outfitSemiBold ??= EmbeddedTypeface("GarriTix.Resources.Fonts.outfitsemibold.ttf");


        [AllowNull, MaybeNull]
        private static SKTypeface _babyPlanetRegular;
        public static SKTypeface BabyPlanetRegular => _babyPlanetRegular ??= EmbeddedTypeface("GarriTix.Resources.Fonts.babyplanetregular.otf");

        [AllowNull, MaybeNull]
        private static SKTypeface _brandFontSwash;
        private static SKTypeface BrandFontSwash => _brandFontSwash ??= EmbeddedTypeface("GarriTix.Resources.Fonts.liberodisplayboldswashcaps.ttf");



        /// <summary>
        /// Builds a new font and paint pair: BabyPlanet at 24 × scale (scale 1.5 gives 36) and an
        /// antialiased fill that is white for the Black theme and black for every other theme.
        /// </summary>
        public static Tuple<SKFont, SKPaint> FontAndPaintFontBabyLarge(this ColorThemeType colorThemeType, double scale = 1.0)
        {
            SKFont font = BabyPlanetRegular.ToFont((float)(24 * scale));

            SKPaint paint = new()
            {
                Style = SKPaintStyle.Fill,
                Color = colorThemeType == ColorThemeType.Black ? AppColors.WhiteColor.ToSKColor() : AppColors.BlackColor.ToSKColor(),
                IsAntialias = true
            };

            return new Tuple<SKFont, SKPaint>(font, paint);
        }

        /// <summary>
        /// Ignores any theme: BabyPlanet at 40 × scale with a black fill; IsStroke = false agrees
        /// with the Fill style.
        /// </summary>
        public static Tuple<SKFont, SKPaint> FontAndPaintFontBabyXxLargeBlack(double scale = 1.0)
        {
            SKFont font = BabyPlanetRegular.ToFont((float)(40 * scale));

            SKPaint paint = new()
            {
                IsStroke = false,
                Style = SKPaintStyle.Fill,
                Color = AppColors.BlackColor.ToSKColor(),
                IsAntialias = true
            };

            return new Tuple<SKFont, SKPaint>(font, paint);
        }

        /// <summary>
        /// Uses the same 24 × scale size and white-on-Black colour rule as
        /// FontAndPaintFontBabyLarge; scale 0.5 gives a 12-point font.
        /// </summary>
        public static Tuple<SKFont, SKPaint> FontAndPaintFontBabyXMedium(this ColorThemeType colorThemeType, double scale = 1.0)
        {
            SKFont font = BabyPlanetRegular.ToFont((float)(24 * scale));

            SKPaint paint = new()
            {
                Style = SKPaintStyle.Fill,
                Color = colorThemeType == ColorThemeType.Black ? AppColors.WhiteColor.ToSKColor() : AppColors.BlackColor.ToSKColor(),
                IsAntialias = true
            };

            return new Tuple<SKFont, SKPaint>(font, paint);
        }

        

        /// <summary>
        /// Uses the private swash typeface at 24 × scale with a fixed black fill, whatever the
        /// theme.
        /// </summary>
        public static Tuple<SKFont, SKPaint> FontAndPaintFontSwashLargeBlack(double scale = 1.0)
        {
            SKFont font = BrandFontSwash.ToFont((float)(24 * scale));

            SKPaint paint = new()
            {
                Style = SKPaintStyle.Fill,
                Color = AppColors.BlackColor.ToSKColor(),
                IsAntialias = true
            };

            return new Tuple<SKFont, SKPaint>(font, paint);
        }


        /// <summary>
        /// Outfit regular at 14 × scale, white for the Black theme and black otherwise; each call
        /// returns new font and paint objects.
        /// </summary>
        public static Tuple<SKFont, SKPaint> FontAndPaintPreambleStyle(this ColorThemeType colorThemeType, double scale = 1.0)
        {
            SKFont font = OutfitRegular.ToFont((float)(14 * scale));

            SKPaint paint = new()
            {
                Style = SKPaintStyle.Fill,
                Color = colorThemeType == ColorThemeType.Black ? AppColors.WhiteColor.ToSKColor() : AppColors.BlackColor.ToSKColor(),
                IsAntialias = true
            };

            return new Tuple<SKFont, SKPaint>(font, paint);
        }

        /// <summary>
        /// Same font, base size and colour rule as the preamble style.
        /// </summary>
        public static Tuple<SKFont, SKPaint> FontAndPaintTextStyle(this ColorThemeType colorThemeType, double scale = 1.0)
        {
            SKFont font = OutfitRegular.ToFont((float)(14 * scale));

            SKPaint paint = new()
            {
                Style = SKPaintStyle.Fill,
                Color = colorThemeType == ColorThemeType.Black ? AppColors.WhiteColor.ToSKColor() : AppColors.BlackColor.ToSKColor(),
                IsAntialias = true
            };

            return new Tuple<SKFont, SKPaint>(font, paint);
        }

        /// <summary>
        /// Smallest Outfit size: 11 × scale, so scale 2 gives 22.
        /// </summary>
        public static Tuple<SKFont, SKPaint> FontAndPaintTextMicroStyle(this ColorThemeType colorThemeType, double scale = 1.0)
        {
            SKFont font = OutfitRegular.ToFont((float)(11 * scale));

            SKPaint paint = new()
            {
                Style = SKPaintStyle.Fill,
                Color = colorThemeType == ColorThemeType.Black ? AppColors.WhiteColor.ToSKColor() : AppColors.BlackColor.ToSKColor(),
                IsAntialias = true
            };

            return new Tuple<SKFont, SKPaint>(font, paint);
        }


        /// <summary>
        /// Passes scaleX 1 and skewX 0 explicitly, giving an unstretched, unslanted BabyPlanet font
        /// at 20 × scale.
        /// </summary>
        public static Tuple<SKFont, SKPaint> FontAndPaintTitleStyle(this ColorThemeType colorThemeType, double scale = 1.0)
        {
            SKFont font = BabyPlanetRegular.ToFont((float)(20 * scale), 1, 0);

            SKPaint paint = new()
            {
                Style = SKPaintStyle.Fill,
                Color = colorThemeType == ColorThemeType.Black ? AppColors.WhiteColor.ToSKColor() : AppColors.BlackColor.ToSKColor(),
                IsAntialias = true
            };

            return new Tuple<SKFont, SKPaint>(font, paint);
        }


        /// <summary>
        /// Maps a theme to its background colour rather than a text colour; Black maps to black
        /// here, which is why the text paints switch to white for that theme.
        /// </summary>
        public static SKColor ColorThemeTypeToSkColor(this ColorThemeType colorThemeType)
        {
            switch (colorThemeType)
            {
                case ColorThemeType.Purple:
                    return AppColors.Primary200Color.ToSKColor();

                case ColorThemeType.Black:
                    return AppColors.BlackColor.ToSKColor();

                case ColorThemeType.White:
                    return AppColors.WhiteColor.ToSKColor();

                case ColorThemeType.Bege:
                    return AppColors.Beige200Color.ToSKColor();

                // Any theme value without its own case gets the same beige as Bege.
                default:
                    return AppColors.Beige200Color.ToSKColor();
            }
        }

        /// <summary>
        /// Fill paint in the theme's background colour; unlike the text paints it does not set
        /// IsAntialias.
        /// </summary>
        public static SKPaint SkPaintFill(ColorThemeType colorThemeType)
        {
            var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = ColorThemeTypeToSkColor(colorThemeType),
            };
            return paint;
        }


        /// <summary>
        /// SKColor.TryParse accepts hex forms such as "#FF0000" or "#80FF0000"; when parsing fails
        /// the caller still gets a fill paint, in aqua and without antialiasing.
        /// </summary>
        public static SKPaint SkPaintFillFromHexString(string hexString)
        {
            if(!SKColor.TryParse(hexString, out var color))
            {
                return new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = SKColors.Aqua
                };
            }

            var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = color,
                IsAntialias = true
            };
            return paint;
        }

        /// <summary>
        /// Sums the widths of alternating runs: graphemes the font can render are measured with it,
        /// and each block of graphemes it can't render is measured with a fallback typeface. For
        /// "ab😀😀c" with a font lacking the emoji, "ab" uses the font, text[2..6] the fallback, and
        /// "c" the font again. Empty text returns 0.
        /// </summary>
        private static float MeasureTextWidthEmojis(string text, SKFont font, bool useHarfBuzz)
        {
            float totalWidth = 0f;
            int currentIndex = 0;

            var textElementEnumerator = StringInfo.GetTextElementEnumerator(text);

            while (textElementEnumerator.MoveNext())
            {
                var textElement = textElementEnumerator.GetTextElement();

                // A grapheme the font can't render first closes the pending supported run from
                // currentIndex, so that run is measured before the unsupported block.
                if (!font.ContainsGlyphs(textElement))
                {
                    if (currentIndex != textElementEnumerator.ElementIndex)
                    {
                        var pre_text = text[currentIndex..textElementEnumerator.ElementIndex];
                        totalWidth += useHarfBuzz ? HarfbuzzMeasure(pre_text, font) : font.MeasureText(pre_text);
                        currentIndex = textElementEnumerator.ElementIndex;
                    }

                    // Advances past consecutive unsupported graphemes and stops on the first
                    // supported one, or reports hasNext false at the end of the text.
                    var hasNext = true;
                    while (!font.ContainsGlyphs(textElementEnumerator.GetTextElement()))
                    {
                        if (!(hasNext = textElementEnumerator.MoveNext()))
                            break;
                    }

                    // The unsupported block runs from currentIndex up to the supported grapheme
                    // that stopped the loop, or to the end of the text.
                    var text_for_different_typeface = hasNext ? text[currentIndex..textElementEnumerator.ElementIndex] : text[currentIndex..];
                    var first_unicode_value = text_for_different_typeface.EnumerateRunes().First().Value;

                    // Only the block's first code point decides the fallback typeface, which is
                    // matched on the font's family and style at the same size; with no match the
                    // block is measured in the original font.
                    if (SKFontManager.Default.MatchCharacter(font.Typeface.FamilyName, font.Typeface.FontStyle, null,
                            first_unicode_value) is { } different_typeface)
                    {
                        totalWidth += useHarfBuzz ? HarfbuzzMeasure(text_for_different_typeface, different_typeface.ToFont(font.Size)) : different_typeface.ToFont(font.Size).MeasureText(text_for_different_typeface);
                    }
                    else
                    {
                        totalWidth += useHarfBuzz ? HarfbuzzMeasure(text_for_different_typeface, font) : font.MeasureText(text_for_different_typeface);
                    }
                    // The outer MoveNext then steps past the supported grapheme that ended the
                    // block, but its text is not lost, because currentIndex still points at it and
                    // it is measured in the next pending run or the tail.
                    currentIndex = hasNext ? textElementEnumerator.ElementIndex : text.Length;
                }
            }

            // Measures whatever supported text follows the last unsupported block, or the whole
            // string when every grapheme was supported.
            if (currentIndex < text.Length)
            {
                totalWidth += useHarfBuzz ? HarfbuzzMeasure(text[currentIndex..], font) : font.MeasureText(text[currentIndex..]);
            }// Add the width of remaining part

            return totalWidth;
        }

        /// <summary>
        /// Greedy word wrap: rows from newlines stay separate, and a row wider than textAreaW is
        /// broken at spaces so each line holds as many words as fit. Null or empty text gives an
        /// empty list, and the paint argument plays no part in measuring.
        /// </summary>
        public static List<string> GetTextAndEmojiLines(string text, int textAreaW, SKFont font, SKPaint paint, bool useHarfBuzz = true)
        {
            if (string.IsNullOrEmpty(text))
            {
                return new List<string>();
            }

            // Blank lines in the input become empty strings in the result.
            var splittedText = text.Split(Convert.ToChar("\n"));

            var reformatList = new List<string>();

            foreach (var row in splittedText)
            {
                // Rows that already fit are kept whole, with no splitting at spaces.
                if (MeasureTextWidthEmojis(row, font, useHarfBuzz) > textAreaW)
                {
                    var subStrings = row.Split(Convert.ToChar(" "));

                    var sumString = string.Empty;

                    foreach (var partString in subStrings)
                    {
                        // Measures the line with the next word added. With a width of 100, and
                        // "aa" and "bb" each 40 wide plus a 5-wide space, "aa bb" fits at 85,
                        // while adding a third 40-wide word reaches 130 and starts a new line.
                        if (MeasureTextWidthEmojis(!sumString.Any() ? partString : sumString + " "  + partString, font, useHarfBuzz) > textAreaW)
                        {
                            // If the very first word is already too wide, sumString is still
                            // empty, so an empty entry is added before that word starts its own
                            // line; a single word wider than the area is never split.
                            reformatList.Add(sumString);
                            sumString = partString;
                            continue;
                        }

                        sumString = !sumString.Any() ? partString : sumString + " " + partString;
                    }

                    // Adds the last line of the row, which the loop leaves unflushed.
                    if (sumString.Length > 0)
                    {
                        reformatList.Add(sumString);
                    }
                }
                else
                {
                    reformatList.Add(row);
                }
            }

            return reformatList;
        }

        /// <summary>
        /// Draws text left to right in runs, switching to a fallback typeface for graphemes the
        /// font lacks. It returns the total horizontal advance in pixels, which is the sum of the
        /// measured widths of the runs.
        /// </summary>
        public static float DrawText(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, SKTextAlign textAlign, bool useHarfBuzz = true)
        {
            var xPixelsAdvance = 0f;

            // Text the font fully covers is drawn in one call with the caller's alignment
            // unchanged.
            if (font.ContainsGlyphs(text))
            {
                // The typeface has all the required glyphs. We don't need to look for emoji typefaces.
                return DrawTextNoFallback(canvas, x, y, text, font, paint, textAlign, useHarfBuzz);
            }

            var changedSkTextAlign = false;

            // Centred text is drawn in pieces, so the full width is measured first and drawing
            // starts left-aligned from half that width to the left: a width of 120 at x = 200
            // starts at 140. Other alignments are passed unchanged to each piece.
            if (textAlign == SKTextAlign.Center)
            {
                var width = MeasureTextWidthEmojis(text, font, useHarfBuzz);
                x -= (width / 2f);
                textAlign = SKTextAlign.Left;
                changedSkTextAlign = true;
            }

            int currentIndex = 0;
            var textElementEnumerator = StringInfo.GetTextElementEnumerator(text);

            while (textElementEnumerator.MoveNext())
            {
                var textElement = textElementEnumerator.GetTextElement();

                // Mirrors the run splitting in MeasureTextWidthEmojis so that drawn pieces line up
                // with measured widths; each piece starts at x plus the advance so far.
                if (!font.ContainsGlyphs(textElement))
                {
                    if (currentIndex != textElementEnumerator.ElementIndex)
                    {
                        var pre_text = text.Substring(currentIndex, textElementEnumerator.ElementIndex - currentIndex);
                        xPixelsAdvance += DrawTextNoFallback(canvas, x + xPixelsAdvance, y, pre_text, font, paint, textAlign, useHarfBuzz);
                        currentIndex = textElementEnumerator.ElementIndex;
                    }

                    var hasNext = true;
                    while (!font.ContainsGlyphs(textElementEnumerator.GetTextElement()))
                    {
                        if (!(hasNext = textElementEnumerator.MoveNext()))
                            break;
                    }

                    // The unsupported block runs from currentIndex to the supported grapheme that
                    // ended the inner loop, or to the end of the text.
                    var text_for_different_typeface = hasNext ? text.Substring(currentIndex, textElementEnumerator.ElementIndex - currentIndex) : text[currentIndex..];
                    var first_unicode_value = text_for_different_typeface.EnumerateRunes().First().Value;

                    // The fallback block is drawn through DrawText itself, so any graphemes the
                    // fallback typeface also lacks are split and matched again.
                    if (SKFontManager.Default.MatchCharacter(font.Typeface.FamilyName, font.Typeface.FontStyle, null,
                            first_unicode_value) is { } different_typeface)
                    {
                        xPixelsAdvance += DrawText(canvas, text_for_different_typeface, x + xPixelsAdvance, y, different_typeface.ToFont(font.Size),
                            paint, textAlign, useHarfBuzz);
                    }
                    else
                    {
                        xPixelsAdvance += DrawTextNoFallback(canvas, x + xPixelsAdvance, y, text_for_different_typeface, font, paint, textAlign, useHarfBuzz);
                    }

                    currentIndex = hasNext ? textElementEnumerator.ElementIndex : text.Length;
                }
            }

            // Draws the supported tail left after the last unsupported block.
            if (currentIndex < text.Length)
            {
                xPixelsAdvance += DrawTextNoFallback(canvas, x + xPixelsAdvance, y, text[currentIndex..], font, paint, textAlign, useHarfBuzz);
            } // Add the text horizontal pixels left

            if (changedSkTextAlign)
            {
                textAlign = SKTextAlign.Center;
            }

            return xPixelsAdvance;
        }

        // Helper function to draw text without any emoji typeface fallback.
        private static float DrawTextNoFallback(SKCanvas canvas, float x, float y, string text, SKFont font, SKPaint paint, SKTextAlign textAlign, bool useHarfBuzz)
        {
            // Width is measured with the same method used to draw, so the returned advance matches
            // what was shaped or drawn.
            var textWidth = useHarfBuzz ? HarfbuzzMeasure(text, font) : font.MeasureText(text);

            // DrawShapedText from SkiaSharp.HarfBuzz shapes the string before drawing it, which
            // applies ligatures and kerning that plain DrawText skips.
            if (useHarfBuzz)
            {
                canvas.DrawShapedText(text, x, y, textAlign, font, paint);
                return textWidth;
            }

            canvas.DrawText(text, x, y, textAlign, font, paint);
            return textWidth;
        }

        /// <summary>
        /// Shapes the text with HarfBuzz and converts the summed horizontal glyph advances from
        /// HarfBuzz units to pixels at font.Size.
        /// </summary>
        private static float HarfbuzzMeasure(string text, SKFont font)
        {
            // Each call reopens the typeface stream and builds a new blob, face, font and buffer,
            // and the using blocks dispose of all four.
            using (var typefaceBlob = font.Typeface.OpenStream().ToHarfBuzzBlob())
            using (var face = new Face(typefaceBlob, 0)
                   { UnitsPerEm = font.Typeface.UnitsPerEm })
            using (var hbFont = new HarfBuzzSharp.Font(face))
            using (var buffer = new HarfBuzzSharp.Buffer())
            {
                buffer.AddUtf16(text);
                // Lets HarfBuzz infer direction, script and language from the buffer contents
                // before shaping.
                buffer.GuessSegmentProperties();
                hbFont.Shape(buffer);
                // The horizontal scale reported by HarfBuzz is the unit that the XAdvance values
                // are expressed in.
                hbFont.GetScale(out int fontSize, out int _);
                var scalefactor = font.Size / fontSize;
                // For example, advances summing to 2500 with a scale of 1000 at size 24 give 2500
                // × 0.024 = 60 pixels.
                return buffer.GlyphPositions.Sum(x => x.XAdvance) * scalefactor;
            }
        }
    }
}
