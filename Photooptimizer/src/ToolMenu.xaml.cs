/*
 * Runs a tool menu of eleven collapsible groups, each a header with a Grid of menuItemSub entries
 * that slides open or shut by animating its Height. A header click flips that group's open flag
 * and starts a storyboard, either from 0 to the group's open height or from its current height to
 * 0, then refreshes the header icons. The open heights and which entries show follow the PoApp
 * feature flags. These are read in the Loaded handler and again in Init, which also snaps every
 * group shut. Other code finds entries by command through getItem, which makes hidden entries for
 * commands without a row, and closes every entry's action through closeAllActions.
 */
#pragma warning disable
using Ash_Lang2.Interop;
using Photooptimizer.classes;
using Photooptimizer.Interop.classes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Photooptimizer
{
    /// <summary>
    /// Interaction logic for ToolMenu.xaml
    /// </summary>
    public partial class toolMenu : UserControl
    {
        #region Local Instances
        /// <summary>
        /// Open flag of each group: true once its header has been clicked to open it. It decides
        /// whether the next click animates up or down. Init sets them all back to false.
        /// </summary>
        private bool m_bBasicsVisible;
        private bool m_bColorCorrectionVisible;
        private bool m_bRotateVisible;
        private bool m_bFaceVisible;
        private bool m_bEffectsVisible;
        private bool m_bColorEffectsVisible;
        private bool m_bArtisticVisible;
        private bool m_bSharpenVisible;
        private bool m_bNoiseVisible;
        private bool m_bDistortVisible;
        private bool m_bExportVisible;

        /// <summary>
        /// Open height of each group, at 33 per row, so 165 is five rows. Basics, colour
        /// corrections and rotate keep these values. The other eight are replaced from the feature
        /// flags in the Loaded handler and in Init.
        /// </summary>
        private Double m_fBasicsMenuHeight = 165.0;
        private Double m_fColorCorrectionMenuHeight = 99.0;
        private Double m_fRotateMenuHeight = 198.0;
        private Double m_fFaceMenuHeight = 132.0;
        private Double m_fEffectsMenuHeight = 198.0;
        private Double m_fColorEffectsMenuHeight = 165.0;
        private Double m_fArtisticMenuHeight = 165.0;
        private Double m_fSharpenMenuHeight = 165.0;
        private Double m_fNoiseMenuHeight = 132.0;
        private Double m_fDistortMenuHeight = 132.0;
        private Double m_fExportMenuHeight = 99.0;

        /// <summary>
        /// Length of every open or close animation, in seconds, used as the key time of the end
        /// frame.
        /// </summary>
        private Double m_fAnimationDuration = 0.4;
        #endregion

        #region Constructor
        public toolMenu()
        {
            // The named header and submenu fields are only set after InitializeComponent, so every
            // line below must follow it.
            this.InitializeComponent();

            // Each header's caption comes from Lang._ with a dotted key and an English text.
            menu_basics.Text = Lang._("Photooptimizer.ToolMenu.Basics", "Basics");
            menu_colorcorrections.Text = Lang._("Photooptimizer.ToolMenu.ColorCorrections", "Color corrections");
            menu_rotatemirror.Text = Lang._("Photooptimizer.ToolMenu.RotateMirror", "Rotate and mirror");
            menu_face.Text = Lang._("Photooptimizer.ToolMenu.Face", "Face");
            menu_effects.Text = Lang._("Photooptimizer.ToolMenu.Effects", "Effects");
            menu_coloreffects.Text = Lang._("Photooptimizer.ToolMenu.ColorEffects", "Color effects");
            menu_artistic.Text = Lang._("Photooptimizer.ToolMenu.Artistic", "Artistic");
            menu_sub_sharpen.Text = Lang._("Photooptimizer.ToolMenu.Sharpen", "Sharpen and blur");
            menu_noise.Text = Lang._("Photooptimizer.ToolMenu.Noise", "Noise");
            menu_distort.Text = Lang._("Photooptimizer.ToolMenu.Distort", "Distort");
            menu_export.Text = Lang._("Photooptimizer.ToolMenu.Export", "Export");

            // Hiding rows and adjusting heights by feature flag is left to the Loaded handler
            // rather than done here.
            Loaded += new RoutedEventHandler(toolMenu_Loaded);
        }

        private void toolMenu_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer no feature flags are read, so the rows and heights declared in XAML
            // stay as they are.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {

                // Each bEnable flag is compared with 0, so any nonzero value shows its rows and 0
                // collapses them. Collapsed rows take no space, which is why the group heights
                // below shrink with them.
                PoApp.AppFeatures curFeatures = PoApp.Instance.Features;

                // Face
                menu_teethbrighten.Visibility = curFeatures.bEnableFaceEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                // The face flag hides three rows of the face group; the red-eye row has no switch
                // here and stays.
                menu_removespots.Visibility = curFeatures.bEnableFaceEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_clonearea.Visibility = curFeatures.bEnableFaceEffects != 0 ? Visibility.Visible : Visibility.Collapsed;

                // Effects
                menu_imageoverlay.Visibility = curFeatures.bEnableEffectOverlays != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_imageframe.Visibility = curFeatures.bEnableEffectOverlays != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_emboss.Visibility = curFeatures.bEnableEffectOverlays != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_shade.Visibility = curFeatures.bEnableEffectOverlays != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_blueshift.Visibility = curFeatures.bEnableEffectOverlays != 0 ? Visibility.Visible : Visibility.Collapsed;

                // Color Effects
                menu_threshold.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_thresholdadaptive.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;

                // Artistic
                menu_artistic.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                // The colour-effects flag also drives the artistic, sharpen, noise and distort
                // rows. For artistic and distort it collapses the header row itself along with its
                // entries.
                menu_oilpaint.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_charcoal.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_sketch.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_posterize.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_solarize.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;

                // Sharpen
                menu_adaptivesharpen.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_motionblur.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_adaptiveblur.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;

                // Noise
                menu_addnoise.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_spread.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;

                // Distort
                menu_distort.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_shear.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_wave.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_swirl.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;
                menu_implode.Visibility = curFeatures.bEnableColorEffects != 0 ? Visibility.Visible : Visibility.Collapsed;

                // The export group's web-upload row has its own flag; the other export rows stay.
                menu_ashwebupload.Visibility = curFeatures.bEnableAshWebUpload != 0 ? Visibility.Visible : Visibility.Collapsed;

                // These heights must match the rows left visible above, at 33 each. Face keeps
                // only red eyes: 1 × 33 = 33. Effects keeps only image age: 33. Colour effects
                // keeps 3 rows: 99. Sharpen and noise keep 2 rows each: 66. Artistic and distort
                // lose every row: 0. Export without web upload keeps 2 rows: 66. The same table
                // appears in Init, so change both together.
                m_fFaceMenuHeight = (curFeatures.bEnableFaceEffects != 0 ? 132 : 33);
                m_fEffectsMenuHeight = (curFeatures.bEnableEffectOverlays != 0 ? 198 : 33);
                m_fColorEffectsMenuHeight = (curFeatures.bEnableColorEffects != 0 ? 165 : 99);
                m_fArtisticMenuHeight = (curFeatures.bEnableColorEffects != 0 ? 165 : 0);
                m_fSharpenMenuHeight = (curFeatures.bEnableColorEffects != 0 ? 165 : 66);
                m_fNoiseMenuHeight = (curFeatures.bEnableColorEffects != 0 ? 132 : 66);
                m_fDistortMenuHeight = (curFeatures.bEnableColorEffects != 0 ? 132 : 0);
                m_fExportMenuHeight = (curFeatures.bEnableAshWebUpload != 0 ? 99 : 66);
            }
        }

        /// <summary>
        /// Puts the menu back to its starting state, with every group shut and every header icon
        /// off. The heights are worked out again here, so they follow the current feature flags
        /// whether or not Loaded has already run. Row visibility, though, is only set in Loaded.
        /// </summary>
        public void Init()
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                PoApp.AppFeatures curFeatures = PoApp.Instance.Features;

                m_fFaceMenuHeight = (curFeatures.bEnableFaceEffects != 0 ? 132 : 33);
                m_fEffectsMenuHeight = (curFeatures.bEnableEffectOverlays != 0 ? 198 : 33);
                m_fColorEffectsMenuHeight = (curFeatures.bEnableColorEffects != 0 ? 165 : 99);
                m_fArtisticMenuHeight = (curFeatures.bEnableColorEffects != 0 ? 165 : 0);
                m_fSharpenMenuHeight = (curFeatures.bEnableColorEffects != 0 ? 165 : 66);
                m_fNoiseMenuHeight = (curFeatures.bEnableColorEffects != 0 ? 132 : 66);
                m_fDistortMenuHeight = (curFeatures.bEnableColorEffects != 0 ? 132 : 0);
                m_fExportMenuHeight = (curFeatures.bEnableAshWebUpload != 0 ? 99 : 66);
            }

            // This sets every group's height to 0 directly, with no animation. It matches the
            // flags cleared below, so the next click on any header opens it. The end value a
            // finished storyboard still holds is dropped first, or it would override these heights.
            foreach (Grid submenu in new Grid[] { submenu_basics, submenu_colorcorrections, submenu_rotatemirror, submenu_face, submenu_effects,
                submenu_coloreffects, submenu_artistic, submenu_sharpen, submenu_noise, submenu_distort, submenu_export })
            {
                submenu.BeginAnimation(HeightProperty, null);
            }
            submenu_basics.Height = 0;
            submenu_colorcorrections.Height = 0;
            submenu_rotatemirror.Height = 0;
            submenu_face.Height = 0;
            submenu_effects.Height = 0;
            submenu_coloreffects.Height = 0;
            submenu_artistic.Height = 0;
            submenu_sharpen.Height = 0;
            submenu_noise.Height = 0;
            submenu_distort.Height = 0;
            submenu_export.Height = 0;

            // Cleared after the heights are zeroed, so each flag again says shut and the next
            // click takes the opening branch from 0.
            m_bBasicsVisible = false;
            m_bColorCorrectionVisible = false;
            m_bRotateVisible = false;
            m_bFaceVisible = false;
            m_bEffectsVisible = false;
            m_bColorEffectsVisible = false;
            m_bArtisticVisible = false;
            m_bSharpenVisible = false;
            m_bNoiseVisible = false;
            m_bDistortVisible = false;
            m_bExportVisible = false;

            // reset sub item icons
            menu_colorcorrections.SetState(false);
            menu_rotatemirror.SetState(false);
            menu_coloreffects.SetState(false);
            menu_artistic.SetState(false);
            menu_sub_sharpen.SetState(false);
            menu_noise.SetState(false);
            menu_distort.SetState(false);

            // update icon states
            updateIconStates();

        }

        /// <summary>
        /// Sets the icon of the four headers for basics, face, effects and export from their open
        /// flags. It is called after every toggle and by Init.
        /// </summary>
        private void updateIconStates()
        {
            menu_basics.SetState(m_bBasicsVisible);
            menu_face.SetState(m_bFaceVisible);
            menu_effects.SetState(m_bEffectsVisible);
            menu_export.SetState(m_bExportVisible);
        }
        #endregion

        #region Tool items
        /// <summary>
        /// Every entry of the groups, in menu order.
        /// </summary>
        private List<menuItemSub> getItems()
        {
            // Rows are gathered per group in the same order as the menu. The hidden entries come
            // last, so getItem finds a real row before a hidden one for the same command.
            List<menuItemSub> items = new List<menuItemSub>();
            foreach (Grid group in new Grid[] { submenu_basics, submenu_colorcorrections, submenu_rotatemirror, submenu_face, submenu_effects, submenu_coloreffects, submenu_artistic, submenu_sharpen, submenu_noise, submenu_distort, submenu_export })
            {
                // Each group's first child must be a Panel whose children are all menuItemSub. Any
                // other element there makes this cast throw. Collapsed rows are still children, so
                // they are returned too.
                foreach (menuItemSub item in ((Panel)group.Children[0]).Children)
                {
                    items.Add(item);
                }
            }
            items.AddRange(m_HiddenItems.Values);
            return items;
        }

        /// <summary>
        /// Entries that are not shown, for the tools the menu has no entry for (text, light curves,
        /// the mix panels) and that the toolbar starts: they hold the tool's window.
        /// </summary>
        private Dictionary<MainCommands, menuItemSub> m_HiddenItems = new Dictionary<MainCommands, menuItemSub>();

        /// <summary>
        /// The entry of a command; a command the menu has no entry for gets a hidden one.
        /// </summary>
        public menuItemSub getItem(MainCommands command)
        {
            // Linear search over every row and every hidden entry; the first entry whose
            // MainCommand matches wins.
            foreach (menuItemSub item in getItems())
            {
                if (item.MainCommand == command)
                {
                    return item;
                }
            }
            // No row matched, so a hidden entry is made and kept. Because getItems includes
            // m_HiddenItems, a second call with the same command finds this entry in the loop
            // above instead of making another.
            menuItemSub hiddenItem = new menuItemSub(false);
            hiddenItem.MainCommand = command;
            m_HiddenItems[command] = hiddenItem;
            return hiddenItem;
        }

        /// <summary>
        /// Closes the tool window or panel of every entry; each one ends its action as cancelled.
        /// </summary>
        public void closeAllActions(bool bUpdateImages)
        {
            // Runs over hidden entries and collapsed rows as well as the visible ones, and passes
            // bUpdateImages to each unchanged.
            foreach (menuItemSub item in getItems())
            {
                item.closeAction(bUpdateImages);
            }
        }

        /// <summary>
        /// The groups of this menu carry no command of their own, so no tab menu stands for them.
        /// </summary>
        public MainCommands getMainTabMenuFromCommand(MainCommands command)
        {
            return MainCommands.none;
        }

        /// <summary>
        /// Each entry is its own panel, so a command is found under itself.
        /// </summary>
        public MainCommands getSubPanelFromCommand(MainCommands command)
        {
            return command;
        }
        #endregion

        #region Animations
        /// <summary>
        /// Animates the Height of the element named sMenuName from startHeight to endHeight. The
        /// name is resolved in this control's name scope, so it must equal an x:Name in
        /// ToolMenu.xaml. A misspelt name fails only when the storyboard starts.
        /// </summary>
        private void startSubMenuAnimation(string sMenuName, Double startHeight, Double endHeight)
        {
            // A new storyboard is built on every click. Starting it on the same Height replaces
            // the animation still running there, so a quick second click takes over from the
            // first.
            Storyboard storyboard = new Storyboard();
            // Animation size
            DoubleAnimationUsingKeyFrames heightVerticalAnimation = new DoubleAnimationUsingKeyFrames();

            // The frame at time 0 pins the start to startHeight, so the group jumps to that value
            // first instead of starting from whatever it shows.
            EasingDoubleKeyFrame startFrame = new EasingDoubleKeyFrame(startHeight, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.0)));
            EasingDoubleKeyFrame endFrame = new EasingDoubleKeyFrame(endHeight, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(m_fAnimationDuration)));

            // EaseOut on the end frame makes the height change fast at first and slow as it nears
            // endHeight over the 0.4 seconds.
            CubicEase easingFunction = new CubicEase();
            easingFunction.EasingMode = EasingMode.EaseOut;
            endFrame.EasingFunction = easingFunction;

            heightVerticalAnimation.KeyFrames.Add(startFrame);
            heightVerticalAnimation.KeyFrames.Add(endFrame);

            Storyboard.SetTargetName(heightVerticalAnimation, sMenuName);
            Storyboard.SetTargetProperty(heightVerticalAnimation, new PropertyPath(Grid.HeightProperty));

            storyboard.Children.Add(heightVerticalAnimation);

            // With the default HoldEnd fill, the end value stays on Height after the storyboard
            // finishes. The Height getter then returns it, which the close branch of each click
            // handler relies on. Init clears it before setting heights directly.
            this.BeginStoryboard(storyboard);
        }
        #endregion

        #region Event Handlers
        private void menu_basics_Click(object sender, MouseButtonEventArgs e)
        {

            // Example: basics is shut, so the first click animates from 0 to 165 and sets the
            // flag. The next click animates from the held Height, 165 or a value partway up, down
            // to 0. The other ten handlers follow this same pattern.
            if (m_bBasicsVisible)
            {
                startSubMenuAnimation("submenu_basics", submenu_basics.Height, 0);
            }
            else
            {
                startSubMenuAnimation("submenu_basics", 0, m_fBasicsMenuHeight);
            }
            // The flag flips after the animation starts, so it always records the state the group
            // is moving towards.
            m_bBasicsVisible = !m_bBasicsVisible;
            updateIconStates();

        }

        private void menu_colorcorrections_Click(object sender, MouseButtonEventArgs e)
        {
            if (m_bColorCorrectionVisible)
            {
                startSubMenuAnimation("submenu_colorcorrections", submenu_colorcorrections.Height, 0);
            }
            else
            {
                startSubMenuAnimation("submenu_colorcorrections", 0, m_fColorCorrectionMenuHeight);
            }
            m_bColorCorrectionVisible = !m_bColorCorrectionVisible;

            // This group's header is not among the four that updateIconStates sets, so its icon is
            // set here from the new flag.
            menu_colorcorrections.SetState(m_bColorCorrectionVisible);
            updateIconStates();

        }

        private void menu_rotatemirror_Click(object sender, MouseButtonEventArgs e)
        {
            if (m_bRotateVisible)
            {
                startSubMenuAnimation("submenu_rotatemirror", submenu_rotatemirror.Height, 0);
            }
            else
            {
                startSubMenuAnimation("submenu_rotatemirror", 0, m_fRotateMenuHeight);
            }
            m_bRotateVisible = !m_bRotateVisible;
            // Rotate's header icon is set here, as updateIconStates leaves it out.
            menu_rotatemirror.SetState(m_bRotateVisible);
            updateIconStates();

        }

        private void menu_face_Click(object sender, MouseButtonEventArgs e)
        {
            if (m_bFaceVisible)
            {
                startSubMenuAnimation("submenu_face", submenu_face.Height, 0);
            }
            else
            {
                // With face effects off this opens to 33, the single red-eye row.
                startSubMenuAnimation("submenu_face", 0, m_fFaceMenuHeight);
            }
            m_bFaceVisible = !m_bFaceVisible;

            updateIconStates();

        }

        private void menu_effects_Click(object sender, MouseButtonEventArgs e)
        {
            if (m_bEffectsVisible)
            {
                startSubMenuAnimation("submenu_effects", submenu_effects.Height, 0);
            }
            else
            {
                // With overlays off this opens to 33, one row, instead of 198.
                startSubMenuAnimation("submenu_effects", 0, m_fEffectsMenuHeight);
            }
            m_bEffectsVisible = !m_bEffectsVisible;

            updateIconStates();

        }

        private void menu_coloreffects_Click(object sender, MouseButtonEventArgs e)
        {
            if (m_bColorEffectsVisible)
            {
                startSubMenuAnimation("submenu_coloreffects", submenu_coloreffects.Height, 0);
            }
            else
            {
                // Opens to 165, or 99 when colour effects are off and two of the five rows are
                // collapsed.
                startSubMenuAnimation("submenu_coloreffects", 0, m_fColorEffectsMenuHeight);
            }
            m_bColorEffectsVisible = !m_bColorEffectsVisible;

            menu_coloreffects.SetState(m_bColorEffectsVisible);

            updateIconStates();

        }

        private void menu_artistic_Click(object sender, MouseButtonEventArgs e)
        {
            if (m_bArtisticVisible)
            {
                startSubMenuAnimation("submenu_artistic", submenu_artistic.Height, 0);
            }
            else
            {
                // With colour effects off the target is 0, so opening changes nothing visible; the
                // header is collapsed in that case anyway.
                startSubMenuAnimation("submenu_artistic", 0, m_fArtisticMenuHeight);
            }
            m_bArtisticVisible = !m_bArtisticVisible;

            menu_artistic.SetState(m_bArtisticVisible);

            updateIconStates();

        }

        private void menu_sharpen_Click(object sender, MouseButtonEventArgs e)
        {
            if (m_bSharpenVisible)
            {
                startSubMenuAnimation("submenu_sharpen", submenu_sharpen.Height, 0);
            }
            else
            {
                // Opens to 165, or 66 when the three flag-controlled rows are collapsed.
                startSubMenuAnimation("submenu_sharpen", 0, m_fSharpenMenuHeight);
            }
            m_bSharpenVisible = !m_bSharpenVisible;

            menu_sub_sharpen.SetState(m_bSharpenVisible);

            updateIconStates();

        }

        private void menu_noise_Click(object sender, MouseButtonEventArgs e)
        {
            if (m_bNoiseVisible)
            {
                startSubMenuAnimation("submenu_noise", submenu_noise.Height, 0);
            }
            else
            {
                // Opens to 132, or 66 with the add-noise and spread rows collapsed.
                startSubMenuAnimation("submenu_noise", 0, m_fNoiseMenuHeight);
            }
            m_bNoiseVisible = !m_bNoiseVisible;

            menu_noise.SetState(m_bNoiseVisible);

            updateIconStates();

        }

        private void menu_distort_Click(object sender, MouseButtonEventArgs e)
        {
            if (m_bDistortVisible)
            {
                startSubMenuAnimation("submenu_distort", submenu_distort.Height, 0);
            }
            else
            {
                // Like artistic, the target is 0 when colour effects are off, and the header is
                // then collapsed.
                startSubMenuAnimation("submenu_distort", 0, m_fDistortMenuHeight);
            }
            m_bDistortVisible = !m_bDistortVisible;

            menu_distort.SetState(m_bDistortVisible);

            updateIconStates();

        }

        private void menu_export_Click(object sender, MouseButtonEventArgs e)
        {
            if (m_bExportVisible)
            {
                startSubMenuAnimation("submenu_export", submenu_export.Height, 0);
            }
            else
            {
                // Opens to 99, or 66 when the web-upload row is collapsed.
                startSubMenuAnimation("submenu_export", 0, m_fExportMenuHeight);
            }
            m_bExportVisible = !m_bExportVisible;
            updateIconStates();

        }
        #endregion
    }
}
