namespace Photooptimizer.classes
{
    /// <summary>
    /// Every command of the menus, the toolbar and the tool panels. The name of a value is what
    /// the icon and translation lookups use ("menu_" + command), and the value is what the image
    /// processor receives, so neither may change.
    /// Bit layout (the masks are in Globals):
    ///   bits  0-7   number of the command, unique over all values, so the low 32 bits alone
    ///               still name one command; for an
    ///               internet menu item (ainetprefix + item) the item number, 17 = send report
    ///   bit   8     directCommandprefix   0x100  one-click command, run by DoCommand
    ///   bit   9     stayopenUndoPrefix    0x200  panel that is reopened after a toolbar command
    ///   bit  10     viewModePrefix        0x400  with group 4: a view mode
    ///   bit  11     toolbarAllowedPrefix  0x800  may be put on the toolbar
    ///   bit  12     ainetprefix          0x1000  with group 5: an internet menu item
    ///   bits 60-63  group: 1 image tool of every edition, 2 image tool the free edition locks,
    ///               3 file and file list, 4 view, 5 program and help
    /// </summary>
    public enum MainCommands : ulong
    {
        // no command
        none = 0,

        // image tools of every edition
        rotate_l = 0x1000000000000901,
        rotate_r = 0x1000000000000902,
        mirror_h = 0x1000000000000903,
        mirror_v = 0x1000000000000904,
        sepia = 0x1000000000000905,
        greyscale = 0x1000000000000906,
        invert = 0x1000000000000907,
        rotate = 0x1000000000000808,
        bright_contr = 0x1000000000000809,
        gamma = 0x100000000000080A,
        color_correction = 0x100000000000080B,
        red_eye = 0x100000000000080C,
        watermark = 0x100000000000080D,
        text = 0x100000000000080E,
        image_age = 0x100000000000080F,
        resize = 0x1000000000000810,
        autooptimize = 0x1000000000000011,
        optimizeall = 0x1000000000000012,
        mix_rotate_mirror = 0x1000000000000A13,
        mix_color = 0x1000000000000A14,
        cut = 0x100000000000085C,
        horizontal_align = 0x100000000000085D,
        perspective = 0x100000000000085E,
        eye_color = 0x100000000000085F,
        light_curves = 0x1000000000000860,

        // image tools the free edition locks
        autolevel = 0x2000000000000915,
        autodespeckle = 0x2000000000000916,
        autocontrast = 0x2000000000000917,
        autogamma = 0x2000000000000918,
        autosharpen = 0x2000000000000919,
        autoreducenoise = 0x200000000000091A,
        addnoise = 0x200000000000091B,
        mix_noise = 0x2000000000000A1C,
        mn_eff_artistic = 0x2000000000000A1D,
        mn_eff_distort = 0x2000000000000A1E,
        mn_filter_lutfiles = 0x200000000000021F,
        filter_pelmerel = 0x2000000000000020,
        filter_user = 0x2000000000000021,
        effectsfolder = 0x2000000000000022,
        charcoal = 0x2000000000000823,
        emboss = 0x2000000000000824,
        oilpaint = 0x2000000000000825,
        sketch = 0x2000000000000826,
        posterize = 0x2000000000000827,
        solarize = 0x2000000000000828,
        spread = 0x2000000000000829,
        threshold = 0x200000000000082A,
        thresholdadaptive = 0x200000000000082B,
        sharpenadaptive = 0x200000000000082C,
        bluradaptive = 0x200000000000082D,
        blurmotion = 0x200000000000082E,
        shade = 0x200000000000082F,
        blueshift = 0x2000000000000830,
        swirl = 0x2000000000000831,
        shear = 0x2000000000000832,
        wave = 0x2000000000000833,
        bleaching_tooth = 0x2000000000000834,
        clonearea = 0x2000000000000835,
        removespot = 0x2000000000000836,
        image_frame = 0x2000000000000837,
        image_overlay = 0x2000000000000838,
        implode = 0x2000000000000861,
        sharpen = 0x2000000000000862,
        blur = 0x2000000000000863,
        median = 0x2000000000000864,

        // file and file list
        openfile = 0x3000000000000039,
        openfolder = 0x300000000000003A,
        saveas = 0x300000000000003B,
        store = 0x300000000000003C,
        delete = 0x300000000000003D,
        deleteallbackups = 0x300000000000003E,
        print = 0x300000000000083F,
        email = 0x3000000000000840,
        ashwebupload = 0x3000000000000841,
        wallpaper = 0x3000000000000842,
        clear_list = 0x3000000000000043,
        selectall = 0x3000000000000044,
        unselectall = 0x3000000000000045,
        prevfile = 0x3000000000000046,
        nextfile = 0x3000000000000047,

        // view
        zoom_100 = 0x4000000000000048,
        zoom_out = 0x4000000000000049,
        zoom_fit = 0x400000000000004A,
        zoom_fitwidth = 0x400000000000004B,
        zoom_fitheight = 0x400000000000004C,
        scroll_left = 0x400000000000004D,
        scroll_right = 0x400000000000004E,
        fullscreen = 0x400000000000004F,
        normalscreen = 0x4000000000000050,
        refresh = 0x4000000000000051,
        viewmode_single = 0x4000000000000459,
        viewmode_sidebyside = 0x400000000000045A,
        viewmode_topbottom = 0x400000000000045B,

        // program and help
        settings = 0x5000000000000052,
        usertoolsedit = 0x5000000000000053,
        usertoolsnone = 0x5000000000000054,
        language = 0x5000000000000055,
        helpcontents = 0x5000000000000056,
        about = 0x5000000000000057,
        exitprogram = 0x5000000000000058,
    }
}
