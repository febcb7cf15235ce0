/*
 * Builds an app-wide resource dictionary in code: colour values, icon-font glyph strings and a
 * per-platform font family name, each stored under a string key. The constructor first creates
 * local values and then adds them one by one. XAML and code elsewhere can read any of them by key
 * from this dictionary. Each glyph string only shows the intended icon when the text using it is
 * drawn with the font stored under "MaterialFontFamily".
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CALVIRIX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class Colors : ResourceDictionary
    {
        /// <summary>
        /// All entries are added in the constructor, so an instance is complete as soon as it is
        /// created. Adding a key that is already present makes ResourceDictionary.Add throw, so
        /// each key must stay unique.
        /// </summary>
        public Colors()
        {
            // Color.FromHex parses "#RRGGBB" strings with full opacity. For example, "#FF4B14"
            // gives red 255, green 75 and blue 20.
            Color LightPrimary = Color.FromHex("#00AEEF"),
                Primary = Color.FromHex("#1C76D2"),
                CalvirixDarkBlue = Color.FromHex("#0C4DA2"),
                CalvirixBlue2 =   Color.FromHex("#25297D"),
                CalvirixOrange =  Color.FromHex("#EF7C00"),

                CalvirixGray =      Color.FromHex("#F5F5F5"),
                CalvirixYellow =    Color.FromHex("#FFFCE6"),
                LightGrayColor = Color.FromHex("#ecf0f1"),

                KellyGreen = Color.FromHex("#4CBB17"),
                Danger = Color.FromHex("#DC3545"),
                Success = Color.FromHex("#28A745"),

                AccentColor = Color.FromHex("#FF4B14"), //rgb(255, 75, 20)

                BlackOpacityColor = Color.FromRgba(37, 55, 72, 153),
                BlackTextColor = Color.FromHex("#253748"),
                BackgroundColor = Color.FromHex("#F8F8F8"),
                PinkColor = Color.FromHex("#ed0241"),
                GrayColor = Color.FromHex("#acb1b4"),
                DarkColor = Color.FromHex("#203446"),
                WhiteColor = Color.FromHex("#FFFFFF"),
                GreenColor = Color.FromHex("#368F95"),

                CFLightOrange = Color.FromHex("#FDF7EF"),
                CFOrange = Color.FromHex("#D97E2F"),

                RedYouTube = Color.FromHex("#FF0000"),

                CalvirixGold1 = Color.FromHex("#A26F29"),
                CalvirixGold2 = Color.FromHex("#F5E482"),
                CalvirixGold3 = Color.FromHex("#D0A33E"),
                CalvirixGold4 = Color.FromHex("#F5E482"),
                CalvirixGoldRed = Color.FromHex("#AD2D21"),

                CalvirixBlue = Color.FromHex("#034ea2"),

                GrayBg = Color.FromHex("#F0F5F8");

            // Each string holds a single character from the icon font's private-use range. On its
            // own it means nothing; it becomes an icon only when rendered with the Material Design
            // Icons font.
            string
                IconSettings = "\uf8ba",
                IconDelete = "\uf1c0",
                PlusCircleOutline = "\uf419",
                FolderAccount = "\uf24c",
                RightArrow = "\uf055",
                LeftArrow = "\uf04e",
                BellRingOutline = "\uf09f",
                CheckboxMarkedCircleOutline = "\uf134",
                CloseCircle = "\uf159",
                QrcodeScan = "\uf433",
                ChartTimelineVariant = "ﺰ";


            // Each On entry pairs a platform name with the value to use on that platform. The name
            // must match the runtime platform string exactly, such as "iOS" or "Android".
            On OnIOS = new On();
            On OnAndroid = new On();

            OnIOS.Platform = new List<string>(1) { "iOS" };
            // iOS looks the font up by its family name, so this must match the family name inside
            // the bundled font file.
            OnIOS.Value = "Material Design Icons";

            OnAndroid.Platform = new List<string>(1) { "Android" };
            // The "file#family" form tells Xamarin.Forms on Android to load the font from the
            // named asset file and use the given family from it.
            OnAndroid.Value = "materialdesignicons-webfont.ttf#Material Design Icons";

            // When the resource is used, OnPlatform resolves to the value of the entry that
            // matches the running platform. Only iOS and Android have entries here.
            OnPlatform<string> materialFont = new OnPlatform<string>();

            materialFont.Platforms.Add(OnIOS);
            materialFont.Platforms.Add(OnAndroid);

            // These keys are the names that consumers look up. Renaming one breaks every lookup
            // that uses the old key.
            Add("LightPrimary", LightPrimary);
            Add("Primary", Primary);
            Add("CalvirixDarkBlue", CalvirixDarkBlue);
            Add("CalvirixBlue2", CalvirixBlue2);
            Add("CalvirixOrange", CalvirixOrange);

            Add("CalvirixGray", CalvirixGray);
            Add("CalvirixYellow", CalvirixYellow);
            Add("LightGrayColor", LightGrayColor);

            Add("KellyGreen", KellyGreen);
            Add("Danger", Danger);
            Add("Success", Success);

            Add("AccentColor", AccentColor);

            // FromRgba with integers takes each channel in the range 0 to 255. This is the same
            // 37, 55, 72 as BlackTextColor's "#253748", but with alpha 153 out of 255, which is
            // 60% opacity.
            Add("BlackOpacityColor", BlackOpacityColor);
            Add("BlackTextColor", BlackTextColor);
            Add("BackgroundColor", BackgroundColor);
            Add("PinkColor", PinkColor);
            Add("GrayColor", GrayColor);

            Add("DarkColor", DarkColor);
            Add("WhiteColor", WhiteColor);
            Add("GreenColor", GreenColor);

            Add("CFLightOrange", CFLightOrange);
            Add("CFOrange", CFOrange);

            Add("RedYouTube", RedYouTube);

            Add("CalvirixGold1", CalvirixGold1);
            Add("CalvirixGold2", CalvirixGold2);
            Add("CalvirixGold3", CalvirixGold3);
            Add("CalvirixGold4", CalvirixGold4);
            Add("CalvirixGoldRed", CalvirixGoldRed);
            Add("CalvirixBlue", CalvirixBlue);

            Add("GrayBg", GrayBg);

            Add("IconSettings", IconSettings);
            Add("IconDelete", IconDelete);
            Add("PlusCircleOutline", PlusCircleOutline);
            Add("FolderAccount", FolderAccount);
            Add("RightArrow", RightArrow);
            Add("LeftArrow", LeftArrow);
            Add("BellRingOutline", BellRingOutline);
            Add("CheckboxMarkedCircleOutline", CheckboxMarkedCircleOutline);
            Add("CloseCircle", CloseCircle);
            Add("QrcodeScan", QrcodeScan);
            Add("ChartTimelineVariant", ChartTimelineVariant);
            // The OnPlatform object itself is stored here, not a resolved string, so the platform
            // choice is made where the resource is consumed.
            Add("MaterialFontFamily", materialFont);
        }
    }
}
