/*
 * Holds the program-wide constants for MainCommands and the lookups built on them. A command's top
 * hex digit is its group and its low bits carry flags; isCommandAllowedFreeVersion gates only
 * group 2, and GetDefaultUserTool runs each default toolbar slot through that gate. Menu texts and
 * descriptions are fetched with keys made from the enum member's name, with m_CommandTexts giving
 * the English fallback, and a help topic is that same name. None of the members writes to the
 * tables after they are built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Ash_Lang2.Interop;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// The rules carried by the MainCommands bits, the settings keys, the help topics and the
    /// command texts. The bit layout is described above MainCommands.
    /// </summary>
    public static class Globals
    {
        #region Command bits

        /// <summary>
        /// Single flag bits in the low word: 0x100 is bit 8, 0x200 bit 9 and 0x800 bit 11. A flag
        /// is tested by masking and comparing with the flag itself, as isCommandAllowedFreeVersion
        /// does with toolbarAllowedPrefix.
        /// </summary>
        public const ulong directCommandprefix = 0x0000000000000100;
        public const ulong stayopenUndoPrefix = 0x0000000000000200;
        /// <summary>
        /// Besides bit 10 (0x400), this value sets the top hex digit to 4, so masked with
        /// commandGroupMask it gives group 4, never group 2.
        /// </summary>
        public const ulong viewModePrefix = 0x4000000000000400;
        public const ulong toolbarAllowedPrefix = 0x0000000000000800;
        /// <summary>
        /// Likewise, bit 12 (0x1000) together with group 5 in the top digit.
        /// </summary>
        public const ulong ainetprefix = 0x5000000000001000;

        /// <summary>
        /// Keeps only the top four bits. The masked value is compared for equality, so only group 2
        /// is gated: 0x3000000000000000 masked stays 0x3000000000000000, which differs from
        /// 0x2000000000000000 and is allowed.
        /// </summary>
        private const ulong commandGroupMask = 0xF000000000000000;
        // image tools that came after the 2022 edition: the free edition locks them
        private const ulong commandGroupNon2022 = 0x2000000000000000;

        #endregion

        #region Multi picture view

        public const int PreviewThumbnailSize = 256;
        public const int PreviewRotationMaxAngle = 30;

        #endregion

        #region Settings keys

        /// <summary>
        /// Each string is used as a settings key, so no two constants may share a value or the two
        /// settings would meet in one entry. Changing a string moves the setting to a new key.
        /// </summary>
        public const string REG_ADDSUBFOLDER = "AddSubfolder";
        public const string REG_BUTTONCOMMAND_PREF = "ButtonCommand";
        public const string REG_CLONEAREA_RADIUS = "CloneAreaRadius";
        public const string REG_CURRENT_LANGUAGE = "CurrentLanguage";
        public const string REG_CUT_ASPECTRATIOMODE = "CutAspectRatioMode";
        public const string REG_EYECOLOR_COLOR = "EyeColorColor";
        public const string REG_FILELISTSTATE = "FileListState";
        public const string REG_FILELIST_SORTMETHOD = "FileListSortMethod";
        public const string REG_IMAGEAGE_BACKGROUND = "ImageAgeBackground";
        public const string REG_IMAGEAGE_BRIGHTNESS = "ImageAgeBrightness";
        public const string REG_IMAGEAGE_COLORMODE = "ImageAgeColorMode";
        public const string REG_IMAGEAGE_CONTRAST = "ImageAgeContrast";
        public const string REG_IMAGEFRAME_FRAME = "ImageFrameFrame";
        public const string REG_IMAGEOVERLAY_OVERLAY = "ImageOverlayOverlay";
        public const string REG_INVERTMOUSEWHEEL = "InvertMouseWheel";
        public const string REG_JPEGQUALITY = "JpegQuality";
        public const string REG_LAST_SAVEAS_DIRECTORY = "LastSaveAsDirectory";
        public const string REG_REMOVESPOT_RADIUS = "RemoveSpotRadius";
        public const string REG_RESIZE_SIZE = "ResizeSize";
        public const string REG_ROTATE_BGCOLOR = "RotateBgColor";
        public const string REG_ROTATE_MODE = "RotateMode";
        public const string REG_SHEAR_BGCOLOR = "ShearBgColor";
        public const string REG_STOREMETADATA = "StoreMetadata";
        public const string REG_USEEXIVORIENTATION = "UseExivOrientation";
        public const string REG_USEORIGINALFILEDATE = "UseOriginalFileDate";
        public const string REG_USESYSTEMPRINTDIALOG = "UseSystemPrintDialog";
        public const string REG_WATERMARK_ASPECTRATIO = "WatermarkAspectRatio";
        public const string REG_WATERMARK_FONTCOLOR = "WatermarkFontColor";
        public const string REG_WATERMARK_FONTNAME = "WatermarkFontName";
        public const string REG_WATERMARK_FONTSTYLE = "WatermarkFontStyle";
        public const string REG_WATERMARK_LASTFOLDER = "WatermarkLastFolder";
        public const string REG_WATERMARK_OPACITY = "WatermarkOpacity";
        public const string REG_WATERMARK_STATE = "WatermarkState";
        public const string REG_WATERMARK_TEXT = "WatermarkText";
        public const string REG_WATERMARK_URI = "WatermarkUri";
        public const string REG_WAVE_BGCOLOR = "WaveBgColor";

        #endregion

        #region Help topics

        // The topic of a command's tool is the command's name (see MainCommandToHelpId).
        public const string HelpIDContents = "helpcontents";
        /// <summary>
        /// These are topic strings passed to the help display; the swirl, implode, wave and shear
        /// editor hands its topic to MainWindow.Instance.ShowHelp on F1. Where a string equals a
        /// member's name, such as "swirl", MainCommandToHelpId gives the same topic.
        /// </summary>
        public const string HelpIDSettings = "settings";
        public const string HelpIDToolbar = "usertoolsedit";
        public const string HelpIDMaxImages = "maximages";
        public const string HelpIDExportPicasa = "exportpicasa";
        public const string HelpIDCut = "cut";
        public const string HelpIDCutAndScale = "cutandscale";
        public const string HelpIDEyeColor = "eyecolor";
        public const string HelpIDImplode = "implode";
        public const string HelpIDBleaching = "bleaching_tooth";
        public const string HelpIDCloneArea = "clonearea";
        public const string HelpIDImageAge = "image_age";
        public const string HelpIDImageFrame = "image_frame";
        public const string HelpIDImageOverlay = "image_overlay";
        public const string HelpIDRedEye = "red_eye";
        public const string HelpIDRemoveSpot = "removespot";
        public const string HelpIDResize = "resize";
        public const string HelpIDRotate = "rotate";
        public const string HelpIDShear = "shear";
        public const string HelpIDSwirl = "swirl";
        public const string HelpIDWatermark = "watermark";
        public const string HelpIDWave = "wave";

        #endregion

        // The toolbar of a new user, slot by slot.
        private static readonly MainCommands[] m_aDefaultUserTools =
        {
            MainCommands.rotate_l, MainCommands.rotate_r, MainCommands.resize,
            MainCommands.red_eye, MainCommands.autolevel, MainCommands.clonearea
        };

        /// <summary>
        /// The free-edition gate before every command. The free edition refuses the image tools it
        /// locks: all of them with bLockNon2022Commands, those of the toolbar with
        /// bAllowOnlyFreeCommandsToolbar. Exit, view, file and help commands stay allowed.
        /// </summary>
        public static bool isCommandAllowedFreeVersion(MainCommands command, PoApp.AppFeatures features)
        {
            // Masks out the group digit. Anything outside group 2, such as group 0 or 4, passes
            // without looking at features.
            if (((ulong)command & commandGroupMask) != commandGroupNon2022)
            {
                return true;
            }
            // The full lock refuses every group 2 command, whether or not its toolbar flag is set.
            if (features.bLockNon2022Commands)
            {
                return false;
            }
            // Only group 2 commands with bit 0x800 set reach this refusal: a value of
            // 0x2000000000000800 is refused when the flag is on, while 0x2000000000000100 passes.
            if (features.bAllowOnlyFreeCommandsToolbar && ((ulong)command & toolbarAllowedPrefix) == toolbarAllowedPrefix)
            {
                return false;
            }
            // A group 2 command is allowed when neither feature flag refuses it.
            return true;
        }

        /// <summary>
        /// The command of a stored toolbar slot, matched on the low 32 bits, which are unique over
        /// all commands. A value that names no command gives the empty slot.
        /// </summary>
        public static MainCommands GetValidMainCommand(long nValue)
        {
            // Enum.GetValues lists the members sorted by their unsigned value, and the first match
            // in that order is returned.
            foreach (MainCommands command in Enum.GetValues(typeof(MainCommands)))
            {
                // Both sides are cut to their low 32 bits, so a stored 0x100000005 matches a
                // member whose low bits are 5. In the default unchecked context a negative long
                // keeps its low word. Because none is skipped, a value that matches only none
                // gives the empty slot.
                if (command != MainCommands.none && (uint)command == (uint)nValue)
                {
                    return command;
                }
            }
            // The result is never none: it is either a matched member other than none, or
            // usertoolsnone.
            return MainCommands.usertoolsnone;
        }

        /// <summary>
        /// The default command of toolbar slot i; a tool the edition refuses leaves the slot empty.
        /// </summary>
        public static MainCommands GetDefaultUserTool(int i, PoApp.AppFeatures features)
        {
            // The table has six slots, 0 to 5. For example, i = 2 gives resize, and i = 6 or -1
            // gives the empty slot. The bounds test comes first, so the array is never indexed out
            // of range.
            if (i < 0 || i >= m_aDefaultUserTools.Length || !isCommandAllowedFreeVersion(m_aDefaultUserTools[i], features))
            {
                return MainCommands.usertoolsnone;
            }
            return m_aDefaultUserTools[i];
        }

        /// <summary>
        /// The folder of the LUT files a filter command uses: the user's own filters for
        /// filter_user, otherwise the folder next to the program.
        /// </summary>
        public static string GetDefaultLutFolder(MainCommands command)
        {
            // Only filter_user asks PoApp for the user's folder; every other command starts from
            // null.
            Peru.Uri folder = (command == MainCommands.filter_user) ? PoApp.Instance.GetUsersFiltersFolder() : null;
            // When PoApp gives no user folder, filter_user also falls back to the program's
            // folder.
            if (folder != null)
            {
                return Peru.Pathes.UriToNativePath(folder);
            }
            // This is the Filters subfolder of AppContext.BaseDirectory, the folder the running
            // program was loaded from. Path.Combine adds the separator.
            return Path.Combine(AppContext.BaseDirectory, "Filters");
        }

        /// <summary>
        /// Live actions that change the image size close the panels once accepted; the others
        /// restart for another pass.
        /// </summary>
        public static bool IsCloseLiveAction(MainCommands command)
        {
            // Exactly two commands give true; every other command gives false, including the other
            // live tools such as swirl and implode.
            return command == MainCommands.wave || command == MainCommands.shear;
        }

        public static string MainCommandToHelpId(MainCommands command)
        {
            // Returns the enum member's name: MainCommands.red_eye gives "red_eye", which is also
            // the value of HelpIDRedEye.
            return command.ToString();
        }

        #region Texts

        public static string GetCommandTranslation(MainCommands command)
        {
            string sDefault;
            // The English text from m_CommandTexts becomes the second argument to Lang._. A
            // command without an entry in the table passes its own member name instead.
            if (!m_CommandTexts.TryGetValue(command, out sDefault))
            {
                sDefault = command.ToString();
            }
            // The key is "menu_" plus the member name: rotate_l gives the key "menu_rotate_l" with
            // "Rotate left" as the second argument.
            return Lang._("menu_" + command.ToString(), sDefault);
        }

        public static string GetCommandShortDescription(MainCommands command)
        {
            // Uses the same key with "_description" appended, such as "menu_sepia_description",
            // and passes an empty second argument, since no English description is kept here.
            return Lang._("menu_" + command.ToString() + "_description", "");
        }

        /// <summary>
        /// The caption of a menu entry. The menus are built again when the language changes, so
        /// the text is read once.
        /// </summary>
        public static object GetMenuTranslationObject(MainCommands command, DependencyObject target, DependencyProperty property)
        {
            // Returns the caption string as an object; the text is fixed at the moment of the
            // call.
            return GetCommandTranslation(command);
        }

        /// <summary>
        /// The label of a parameter the image processor names for a live action.
        /// </summary>
        public static string TranslateLiveActionParam(string sParam)
        {
            // The key puts the fixed prefix before the name the processor gives, so "radius"
            // becomes "Photooptimizer.LiveActionParam.radius", and the name itself is the second
            // argument.
            return Lang._("Photooptimizer.LiveActionParam." + sParam, sParam);
        }

        /// <summary>
        /// These are the English fallback texts for GetCommandTranslation. The collection
        /// initializer adds entries one by one, so a repeated key would throw when the class is
        /// first used; each member may therefore appear only once. The entry for none maps to the
        /// empty string.
        /// </summary>
        private static readonly Dictionary<MainCommands, string> m_CommandTexts = new Dictionary<MainCommands, string>
        {
            { MainCommands.none, "" },
            { MainCommands.rotate_l, "Rotate left" },
            { MainCommands.rotate_r, "Rotate right" },
            { MainCommands.mirror_h, "Mirror horizontally" },
            { MainCommands.mirror_v, "Mirror vertically" },
            { MainCommands.sepia, "Sepia" },
            { MainCommands.greyscale, "Greyscale" },
            { MainCommands.invert, "Invert" },
            { MainCommands.rotate, "Rotate" },
            { MainCommands.bright_contr, "Brightness/Contrast" },
            { MainCommands.gamma, "Gamma" },
            { MainCommands.color_correction, "Color correction" },
            { MainCommands.red_eye, "Red eyes" },
            { MainCommands.watermark, "Watermark" },
            { MainCommands.text, "Text" },
            { MainCommands.image_age, "Image age" },
            { MainCommands.resize, "Resize" },
            { MainCommands.autooptimize, "Auto-optimize" },
            { MainCommands.optimizeall, "Optimize all" },
            { MainCommands.mix_rotate_mirror, "Rotate & mirror" },
            { MainCommands.mix_color, "Colors" },
            { MainCommands.cut, "Cut" },
            { MainCommands.horizontal_align, "Align horizon" },
            { MainCommands.perspective, "Perspective" },
            { MainCommands.eye_color, "Eye color" },
            { MainCommands.light_curves, "Light curves" },
            { MainCommands.autolevel, "Auto level" },
            { MainCommands.autodespeckle, "Auto despeckle" },
            { MainCommands.autocontrast, "Auto contrast" },
            { MainCommands.autogamma, "Auto gamma" },
            { MainCommands.autosharpen, "Auto sharpen" },
            { MainCommands.autoreducenoise, "Reduce noise" },
            { MainCommands.addnoise, "Add noise" },
            { MainCommands.mix_noise, "Noise" },
            { MainCommands.mn_eff_artistic, "Artistic" },
            { MainCommands.mn_eff_distort, "Distort" },
            { MainCommands.mn_filter_lutfiles, "Filters" },
            { MainCommands.filter_pelmerel, "Program filters" },
            { MainCommands.filter_user, "My filters" },
            { MainCommands.effectsfolder, "Filter folder" },
            { MainCommands.charcoal, "Charcoal" },
            { MainCommands.emboss, "Emboss" },
            { MainCommands.oilpaint, "Oil paint" },
            { MainCommands.sketch, "Sketch" },
            { MainCommands.posterize, "Posterize" },
            { MainCommands.solarize, "Solarize" },
            { MainCommands.spread, "Spread" },
            { MainCommands.threshold, "Threshold" },
            { MainCommands.thresholdadaptive, "Adaptive threshold" },
            { MainCommands.sharpenadaptive, "Adaptive sharpen" },
            { MainCommands.bluradaptive, "Adaptive blur" },
            { MainCommands.blurmotion, "Motion blur" },
            { MainCommands.shade, "Shade" },
            { MainCommands.blueshift, "Blue shift" },
            { MainCommands.swirl, "Swirl" },
            { MainCommands.shear, "Shear" },
            { MainCommands.wave, "Wave" },
            { MainCommands.bleaching_tooth, "Teeth whitening" },
            { MainCommands.clonearea, "Clone area" },
            { MainCommands.removespot, "Remove spots" },
            { MainCommands.image_frame, "Image frame" },
            { MainCommands.image_overlay, "Image overlay" },
            { MainCommands.implode, "Implode" },
            { MainCommands.sharpen, "Sharpen" },
            { MainCommands.blur, "Blur" },
            { MainCommands.median, "Median" },
            { MainCommands.openfile, "Open file" },
            { MainCommands.openfolder, "Open folder" },
            { MainCommands.saveas, "Save as" },
            { MainCommands.store, "Save" },
            { MainCommands.delete, "Delete" },
            { MainCommands.deleteallbackups, "Delete all backups" },
            { MainCommands.print, "Print" },
            { MainCommands.email, "E-mail" },
            { MainCommands.ashwebupload, "Web upload" },
            { MainCommands.wallpaper, "Set as wallpaper" },
            { MainCommands.clear_list, "Clear list" },
            { MainCommands.selectall, "Select all" },
            { MainCommands.unselectall, "Unselect all" },
            { MainCommands.prevfile, "Previous image" },
            { MainCommands.nextfile, "Next image" },
            { MainCommands.zoom_100, "Zoom in" },
            { MainCommands.zoom_out, "Zoom out" },
            { MainCommands.zoom_fit, "Fit to window" },
            { MainCommands.zoom_fitwidth, "Fit width" },
            { MainCommands.zoom_fitheight, "Fit height" },
            { MainCommands.scroll_left, "Scroll left" },
            { MainCommands.scroll_right, "Scroll right" },
            { MainCommands.fullscreen, "Full screen" },
            { MainCommands.normalscreen, "Normal screen" },
            { MainCommands.refresh, "Refresh" },
            { MainCommands.viewmode_single, "Single image" },
            { MainCommands.viewmode_sidebyside, "Side by side" },
            { MainCommands.viewmode_topbottom, "Top and bottom" },
            { MainCommands.settings, "Settings" },
            { MainCommands.usertoolsedit, "Edit toolbar" },
            { MainCommands.usertoolsnone, "Empty" },
            { MainCommands.language, "Language" },
            { MainCommands.helpcontents, "Help" },
            { MainCommands.about, "About" },
            { MainCommands.exitprogram, "Exit" },
        };

        #endregion
    }
}
