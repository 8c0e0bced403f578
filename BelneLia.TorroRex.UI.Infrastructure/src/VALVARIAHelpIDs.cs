/*
 * Defines a fixed table of public string constants, each holding a whole number written as decimal
 * text, with names that describe screens, dialogs, tabs, plots, properties and procedures. There
 * are no methods and no state, so callers need no call order: they read a constant by name and get
 * the literal. Because every member is const, the C# compiler copies each value into any assembly
 * that references it. The values mostly rise by one down the file from "1" to "573", with "77",
 * "78" and "250" unused, three values appearing twice near the end, and one much larger value
 * last. A value's size therefore tells nothing about which topic it belongs to.
 */
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A static class cannot be instantiated or inherited, and this one has no instance members and
    /// no static constructor, so it only groups its constants under one name. Each member is a
    /// public const string, so referencing code gets the literal at compile time. Changing a value
    /// here reaches another assembly only after that assembly is rebuilt, and a build that is not
    /// rebuilt keeps the old number. Const strings can also serve as switch case labels and
    /// attribute arguments, which a static readonly field could not.
    /// </summary>
    public static class VALVARIAHelpIDs
    {
        /// <summary>
        /// The values here rise by one per line from "1" to "76" at the Home_Ribbon_in_Case_View
        /// entry. They are text, so ordinal string sorting puts "10" before "9" and "100" before
        /// "11"; int.Parse("76") returns 76 if numeric order is needed. Three constants share the
        /// Add_Assay_Dialog_Box stem and differ only in suffix: _Blend here holds "1", _NewAssay
        /// holds "218" and _CutCrudes holds "408". Choosing the wrong suffix still compiles and
        /// quietly yields another number.
        /// </summary>
        public const string HelpID_Add_Assay_Dialog_Box_Blend = "1";
        public const string HelpID_Add_Assay_to_Custom_Library_Dialog_Box = "2";
        public const string HelpID_Add_Cuts_Dialog_Box = "3";
        public const string HelpID_Adding_Cut_Properties = "4";
        public const string HelpID_Sending_Assays_to_Assay_Library = "5";
        public const string HelpID_Creating_Assay_Cuts_in_Input_Summary_Tab = "6";
        public const string HelpID_Inserting_Distillation_Percentage_in_Distillation_Data_Tab = "7";
        public const string HelpID_Adding_Components_Manually = "8";
        public const string HelpID_Editing_Guide_Points = "9";
        public const string HelpID_Annotation_Editor_Dialog_Box = "10";
        public const string HelpID_Assay_Manager_User_Interface = "11";
        public const string HelpID_Display_Assay_Description_Dialog_Box = "12";
        /// <summary>
        /// HelpID_Assay_Library ("13") and HelpID_Assay_Library_Form ("135") differ only by the
        /// trailing _Form, yet their values are far apart. A lookup by identifier has to match the
        /// whole name, not a shared prefix.
        /// </summary>
        public const string HelpID_Assay_Library = "13";
        public const string HelpID_Axis_Group = "14";
        public const string HelpID_Begin_with_Assay_Manager = "15";
        public const string HelpID_Creating_Blended_Assays = "16";
        public const string HelpID_Blending_Assays_Overview = "17";
        public const string HelpID_Changing_Property_Methods = "18";
        public const string HelpID_Performing_Characterization = "19";
        public const string HelpID_Characterizing_Assays_Overview = "20";
        /// <summary>
        /// Three column-related names sit in two places: Choosing_Columns holds "21" and
        /// Column_Chooser_Dialog_Box holds "22" here, while Selecting_Column holds "288" much
        /// further down. Names that read alike do not imply neighbouring values anywhere in this
        /// class.
        /// </summary>
        public const string HelpID_Choosing_Columns = "21";
        public const string HelpID_Column_Chooser_Dialog_Box = "22";
        public const string HelpID_Component_Library = "23";
        public const string HelpID_Contents = "24";
        public const string HelpID_Copyright = "25";
        public const string HelpID_Adding_Text = "26";
        public const string HelpID_Applying_Output_Template = "27";
        public const string HelpID_Forms_Layout_Arrangement = "28";
        public const string HelpID_Adding_Cuts = "29";
        /// <summary>
        /// The base Cut_Property_Dialog_Box constant holds "30". Its _AddProperty variant near the
        /// end holds "564", a value that another constant in this class also holds, so the two
        /// variants are separate values and are not interchangeable.
        /// </summary>
        public const string HelpID_Cut_Property_Dialog_Box = "30";
        public const string HelpID_Cut_Distillation_Plot = "31";
        /// <summary>
        /// Cut_Property_Plot ("32"), Cut_Property_Profile_Plot ("103") and
        /// Generating_Cut_Property_Profile_Plot ("220") are three distinct values. The word Profile
        /// and the Generating_ prefix each select a different number.
        /// </summary>
        public const string HelpID_Cut_Property_Plot = "32";
        public const string HelpID_Cut_Viscosity_Plot = "33";
        public const string HelpID_Cut_Yield_Plot = "34";
        public const string HelpID_Define_Cut_Dialog_Box = "35";
        public const string HelpID_Dialog_Boxes_Overview = "36";
        public const string HelpID_Defining_the_Cut = "37";
        public const string HelpID_Edit_Legend_Dialog_Box = "38";
        public const string HelpID_Modifying_Cut_Properties = "39";
        public const string HelpID_Specifying_the_Distillation_Type = "40";
        public const string HelpID_Selecting_the_Basis_of_the_Yield_Value = "41";
        public const string HelpID_Editing_Component_Properties = "42";
        public const string HelpID_Specifying_the_Unit = "43";
        public const string HelpID_Editing_Properties = "44";
        public const string HelpID_Defining_Assay_Properties_in_Input_Summary_Tab = "45";
        public const string HelpID_Selecting_Assay_Name = "46";
        public const string HelpID_Importing_Assays_from_Assay_Library = "47";
        public const string HelpID_Entering_Assay_Data_Manually = "48";
        public const string HelpID_Showing_Data_Batch = "49";
        public const string HelpID_Exporting_Components = "50";
        public const string HelpID_Exporting_Properties = "51";
        public const string HelpID_Flipping_Coordinates = "52";
        public const string HelpID_File_Ribbon = "53";
        public const string HelpID_Filtering_Assay_Data = "54";
        public const string HelpID_Format_Ribbon_Overview = "55";
        public const string HelpID_Freezing_Columns = "56";
        /// <summary>
        /// The Generating_ plot constants come in pairs, one ending _for_an_Individual_Assay and
        /// one ending _from_Assays_Summary_Form. The pairs do not follow one order: the
        /// distillation pair is "57" (individual) then "58" (summary), while the viscosity pair is
        /// "60" (summary) then "61" (individual).
        /// </summary>
        public const string HelpID_Generating_Cut_Distillation_Plot_for_an_Individual_Assay = "57";
        public const string HelpID_Generating_Cut_Distillation_Plot_from_Assays_Summary_Form = "58";
        public const string HelpID_Generating_Cut_Property_Plot_from_Assays_Summary_Form = "59";
        public const string HelpID_Generating_Cut_Viscosity_Plot_from_Assays_Summary_Form = "60";
        public const string HelpID_Generating_Cut_Viscosity_Plot_for_an_Individual_Assay = "61";
        public const string HelpID_Adding_Guide_Points = "62";
        public const string HelpID_Generating_Cut_Yield_Plot_from_Assays_Summary_Form = "63";
        public const string HelpID_Generating_Cut_Yield_Plot_for_an_Individual_Assay = "64";
        public const string HelpID_Generating_PNA_Plot_from_Assays_Summary_Form = "65";
        public const string HelpID_Generating_PNA_Plot_for_an_Individual_Assay = "66";
        /// <summary>
        /// The viscosity-temperature pair is split: this summary-form variant holds "67", and its
        /// individual-assay partner holds "71" a few lines down, with Input_Form at "70" between
        /// them. Adjacent lines here do not mean paired values.
        /// </summary>
        public const string HelpID_Generating_Viscosity_Temperature_Plot_from_Assays_Summary_Form = "67";
        public const string HelpID_Generating_Property_Profile_Plot_for_an_Individual_Assay = "68";
        public const string HelpID_Generating_Property_Profile_Plot_from_Assays_Summary_Form = "69";
        public const string HelpID_Input_Form = "70";
        public const string HelpID_Generating_Viscosity_Temperature_Plot_for_an_Individual_Assay = "71";
        public const string HelpID_Forms_Overview = "72";
        public const string HelpID_Get_Started = "73";
        public const string HelpID_Grid_Group = "74";
        public const string HelpID_Guide_Point_Group = "75";
        public const string HelpID_Home_Ribbon_in_Case_View = "76";
        /// <summary>
        /// Numbering resumes at "79", so "77" and "78" are held by no constant in this class. A
        /// number from elsewhere that lands on either one has no named match here. From this line
        /// the values again rise by one per line, up to "249" at RVP_Index.
        /// </summary>
        public const string HelpID_Importing_Assays_from_Excel = "79";
        public const string HelpID_Importing_Components = "80";
        public const string HelpID_Improving_Characterization_Results = "81";
        public const string HelpID_Modifying_Temperatures = "82";
        public const string HelpID_Libraries = "83";
        public const string HelpID_Ribbons_Overview = "84";
        public const string HelpID_Modify_Temperature_Dialog_Box = "85";
        public const string HelpID_Find_Assay_Dialog_Box = "86";
        public const string HelpID_New_Assay_Dialog_Box = "87";
        public const string HelpID_Modifying_Assay_Properties_in_Input_Summary_Tab = "88";
        public const string HelpID_Modifying_Properties_in_Assay_Properties_Summary_Form = "89";
        public const string HelpID_Creating_Output_Template = "90";
        /// <summary>
        /// This constant is named only Overview and holds "91". Many other constants end in
        /// _Overview with their own values, such as Dialog_Boxes_Overview at "36" and
        /// Ribbons_Overview at "84", so this bare name is a separate entry and not a shared default
        /// for them.
        /// </summary>
        public const string HelpID_Overview = "91";
        public const string HelpID_PIMS_to_Assay_Manager_Mapping_Dialog_Box = "92";
        public const string HelpID_Plot_Group = "93";
        public const string HelpID_Plots_Overview = "94";
        public const string HelpID_Generating_Plots_in_Assays_Summary_Form = "95";
        public const string HelpID_Generating_Plots_for_an_Individual_Assay = "96";
        public const string HelpID_Plots_Introduction = "97";
        public const string HelpID_PNA_Plot = "98";
        public const string HelpID_Property_Details_Dialog_Box = "99";
        public const string HelpID_Property_Group = "100";
        public const string HelpID_Property_Library = "101";
        public const string HelpID_Property_Profile_Plot = "102";
        public const string HelpID_Cut_Property_Profile_Plot = "103";
        public const string HelpID_Quick_Access_Toolbar = "104";
        public const string HelpID_Modify_Blended_Assays = "105";
        public const string HelpID_Cutting_and_Exporting_Assays_to_PIMS = "106";
        public const string HelpID_Using_the_Distillation_Based_Model = "107";
        public const string HelpID_Using_the_Sharp_Separation_Model = "108";
        public const string HelpID_Related_Documents = "109";
        public const string HelpID_Removing_Cut_Properties = "110";
        public const string HelpID_Removing_Assays_from_Assay_Library = "111";
        public const string HelpID_Removing_Components = "112";
        public const string HelpID_Removing_Assay_Cuts_in_Input_Summary_Form = "113";
        public const string HelpID_Removing_Distillation_Percentage_in_Distillation_Data_Tab = "114";
        public const string HelpID_Adding_Pure_Components = "115";
        public const string HelpID_Removing_Assay_Properties_in_Input_Summary_Tab = "116";
        public const string HelpID_Rename_Dialog_Box = "117";
        public const string HelpID_Select_Assay_Dialog_Box = "118";
        public const string HelpID_Molecular_Characterization = "119";
        public const string HelpID_Select_Assays_and_Select_Property_Buttons = "120";
        /// <summary>
        /// The plain Select_Property_Dialog_Box holds "121". Its _ConventionalCharacterization
        /// variant holds "535" far below, so the two are separate values.
        /// </summary>
        public const string HelpID_Select_Property_Dialog_Box = "121";
        public const string HelpID_Displaying_Assay_Desctiptions = "122";
        public const string HelpID_Sorting_Data_in_a_Column = "123";
        public const string HelpID_Technical_Support = "124";
        public const string HelpID_Temperature_Range_Dialog_Box = "125";
        public const string HelpID_Using_Guide_Points = "126";
        public const string HelpID_Using_Help = "127";
        public const string HelpID_View_Ribbon = "128";
        public const string HelpID_Viscosity_Temperature_Plot = "129";
        public const string HelpID_Working_with_an_Individual_Assay = "130";
        public const string HelpID_Working_with_the_Assays_Summary_Form = "131";
        public const string HelpID_Working_with_the_Characterization_Form = "132";
        public const string HelpID_Working_with_the_Input_Form = "133";
        public const string HelpID_Zoom_Dialog_Box = "134";
        public const string HelpID_Assay_Library_Form = "135";
        public const string HelpID_Adding_Properties = "136";
        public const string HelpID_Assay_Properties_Summary_Form = "137";
        public const string HelpID_Assays_Summary_Form = "138";
        public const string HelpID_Built_In_and_Custom_Form = "139";
        public const string HelpID_Characterization_Form = "140";
        public const string HelpID_Characterizing_Assays_from_the_Assays_Summary_Form = "141";
        public const string HelpID_Characterizing_Assay_from_the_Navigation_Pane = "142";
        public const string HelpID_Spot_Crude_Evaluation = "143";
        public const string HelpID_Checking_Guide_Points = "144";
        public const string HelpID_Component_Manager_Form = "145";
        public const string HelpID_Copying_a_Plot = "146";
        public const string HelpID_Copying_Assays = "147";
        public const string HelpID_Creating_Assays = "148";
        public const string HelpID_Creating_Assay_Cuts_in_Data_Distillation_Data_Tab = "149";
        public const string HelpID_Creating_Assay_Cuts_in_Pure_Component_Tab = "150";
        public const string HelpID_Cut_Quality_Plot = "151";
        public const string HelpID_Showing_Guide_Points = "152";
        public const string HelpID_Defining_Cut_Properties = "153";
        public const string HelpID_Editing_Legend = "154";
        public const string HelpID_Completing_the_Description_Tab = "155";
        public const string HelpID_Entering_Assay_Data_in_Pure_Component_Tab = "156";
        public const string HelpID_Entering_Assay_Data_in_Distillation_Data_Tab = "157";
        public const string HelpID_Entering_Assay_Data_in_Input_Summary_Tab = "158";
        public const string HelpID_Guide_Point_Table_Dialog_Box = "159";
        public const string HelpID_Launching_Assay_Manager = "160";
        public const string HelpID_Managing_a_Case = "161";
        public const string HelpID_Modifying_Assay_Cuts_in_Data_Distillation_Tab = "162";
        public const string HelpID_Modifying_Assay_Cuts_in_Pure_Components_Tab = "163";
        public const string HelpID_Modifying_Assay_Cuts_in_Input_Summary_Tab = "164";
        public const string HelpID_Modifying_Distillation_Percentage_in_Distillation_Data_Tab = "165";
        public const string HelpID_Modifying_Pure_Components_in_Pure_Component_Tab = "166";
        public const string HelpID_Plot_Layout_Arrangement = "167";
        public const string HelpID_Printing_a_Plot = "168";
        public const string HelpID_Property_Group_Table = "169";
        public const string HelpID_Property_Manager_Form = "170";
        public const string HelpID_Relocating_Guide_Points = "171";
        public const string HelpID_Removing_Assays = "172";
        public const string HelpID_Removing_Assay_Cuts_in_Data_Distillation_Tab = "173";
        public const string HelpID_Removing_Assay_Cuts_in_Pure_Components_Tab = "174";
        public const string HelpID_Removing_Guide_Points = "175";
        public const string HelpID_Removing_Properties_in_Assay_Properteis_Summary_Form = "176";
        public const string HelpID_Removing_Properties = "177";
        public const string HelpID_Removing_Pure_Components_in_Pure_Component_Tab = "178";
        public const string HelpID_Renaming_a_Case = "179";
        public const string HelpID_Renaming_Assays = "180";
        /// <summary>
        /// Reid_Vapor_Pressure ("181") and RVP_Index ("249") are separate constants with unrelated
        /// values, and so are Flash_Point and Flash_Point_Index further down.
        /// </summary>
        public const string HelpID_Reid_Vapor_Pressure = "181";
        public const string HelpID_Selecting_Assay_Properties_in_Input_Summary_Tab = "182";
        public const string HelpID_Selecting_Assays = "183";
        public const string HelpID_Selecting_Labels = "184";
        public const string HelpID_Selecting_Properties_in_Assay_Properties_Summary_Form = "185";
        public const string HelpID_Selecting_the_Property = "186";
        public const string HelpID_Selecting_Pure_Components_in_Pure_Component_Tab = "187";
        public const string HelpID_Sending_Assays_to_the_Case = "188";
        public const string HelpID_Defining_Assay_Cuts_in_Distillation_Data_Tab = "189";
        public const string HelpID_Defining_Assay_Cuts_in_Pure_Component_Tab = "190";
        public const string HelpID_Defining_Assay_Cuts_in_Input_Summary_Tab = "191";
        public const string HelpID_Specifying_the_Display_of_Charts = "192";
        public const string HelpID_Defining_Distillation_Percentage_in_Distillation_Data_Tab = "193";
        public const string HelpID_Specifying_the_Display_of_Grid_Lines = "194";
        public const string HelpID_Defining_Pure_Components_in_Pure_Component_Tab = "195";
        public const string HelpID_Completing_the_Details_Tab = "196";
        public const string HelpID_Completing_the_Distillation_Data_Tab = "197";
        public const string HelpID_Completing_the_Input_Summary_Tab = "198";
        public const string HelpID_Completing_the_Pure_Component_Tab = "199";
        public const string HelpID_Specifying_the_Value_Range = "200";
        public const string HelpID_Working_with_the_Assay_Properties_Summary_Form = "201";
        public const string HelpID_Zooming_a_Plot = "202";
        public const string HelpID_Blend_Form = "203";
        public const string HelpID_Assay_Map_Tab = "204";
        public const string HelpID_Cut_Map_Tab = "205";
        /// <summary>
        /// Three constants share the Property_Map_Tab stem: this one with the HelpID_ prefix holds
        /// "206", Property_Map_Tab_CutCrudes holds "213", and a Property_Map_Tab_Mapping with no
        /// HelpID_ prefix holds "544". Only this exact identifier yields "206".
        /// </summary>
        public const string HelpID_Property_Map_Tab_Mapping = "206";
        public const string HelpID_Blend_Summary_Form = "207";
        public const string HelpID_Changing_the_Global_Unit_Set = "208";
        public const string HelpID_Cut_Crudes_Form = "209";
        public const string HelpID_Setup_Tab = "210";
        public const string HelpID_Pure_Component_Tab = "211";
        public const string HelpID_Cut_Information_Tab = "212";
        /// <summary>
        /// Property_Map_Tab_CutCrudes ("213") and Property_Cut_Map_Tab ("214") differ only in word
        /// order. They sit next to each other with consecutive values, so a slip between them still
        /// compiles and yields the neighbouring number.
        /// </summary>
        public const string HelpID_Property_Map_Tab_CutCrudes = "213";
        public const string HelpID_Property_Cut_Map_Tab = "214";
        public const string HelpID_Buy_Table_Tab = "215";
        public const string HelpID_CrdDistl_Table_Tab = "216";
        public const string HelpID_Crude_Cutting_Results_Tab = "217";
        public const string HelpID_Add_Assay_Dialog_Box_NewAssay = "218";
        public const string HelpID_Editing_Blend_Summary_Form = "219";
        public const string HelpID_Generating_Cut_Property_Profile_Plot = "220";
        public const string HelpID_Generating_Cut_Quality_Plot = "221";
        public const string HelpID_Fractionation_Model_Tab = "222";
        public const string HelpID_Sending_Assays = "223";
        /// <summary>
        /// Centroid_Boiling_Point holds "224" and Centroid_Boiling_Point1 holds "225". The two
        /// identifiers differ only by the trailing digit and have distinct values.
        /// </summary>
        public const string HelpID_Centroid_Boiling_Point = "224";
        public const string HelpID_Centroid_Boiling_Point1 = "225";
        public const string HelpID_Standard_Liquid_Density = "226";
        public const string HelpID_Molecular_Weight = "227";
        public const string HelpID_Specific_Volume = "228";
        public const string HelpID_Crude_Map_Form = "229";
        public const string HelpID_Property_Calculation = "230";
        public const string HelpID_Dynamic_and_Kinematic_Viscosity_X_C = "231";
        public const string HelpID_Petroleum_Properties = "232";
        public const string HelpID_Mass_Blend = "233";
        public const string HelpID_Mole_Blend = "234";
        public const string HelpID_Volume_Blend = "235";
        public const string HelpID_Index_Blend = "236";
        public const string HelpID_Healy_Blend_for_RON_and_MON = "237";
        public const string HelpID_Burning_Characteristic_Properties = "238";
        /// <summary>
        /// The octane constants are not in one block. MON_Clear, DON_Clear and the three _Leaded
        /// variants hold "239" to "243" here, while RON_Clear holds "309" about seventy lines down,
        /// so counting along from this block cannot give the missing member's value.
        /// </summary>
        public const string HelpID_MON_Clear = "239";
        public const string HelpID_DON_Clear = "240";
        public const string HelpID_RON_Leaded = "241";
        public const string HelpID_MON_Leaded = "242";
        public const string HelpID_DON_Leaded = "243";
        public const string HelpID_Cetane_Number = "244";
        public const string HelpID_Smoke_Point = "245";
        public const string HelpID_Luminometer_Number = "246";
        public const string HelpID_Index_Properties = "247";
        public const string HelpID_Viscosity_Index = "248";
        public const string HelpID_RVP_Index = "249";
        /// <summary>
        /// "250" is skipped, so no constant in this class holds it; the previous line holds "249"
        /// and this one "251". From here the values again rise by one per line, without a gap,
        /// through "446" at the end of this first unbroken run.
        /// </summary>
        public const string HelpID_Aromatics_by_Volume = "251";
        public const string HelpID_Aromatics_by_Weight = "252";
        public const string HelpID_Naphthenes_by_Volume = "253";
        public const string HelpID_Naphthenes_by_Weight = "254";
        /// <summary>
        /// Volume and weight variants do not keep one order. Aromatics and Naphthenes list
        /// by_Volume first, but Paraffins lists by_Weight ("255") before by_Volume ("256").
        /// Resins_by_Volume ("259") and Resins_by_Weight ("261") have Carbon_by_Weight ("260")
        /// between them. Deriving one member's value from its partner's by adding or subtracting
        /// one gives the wrong number for some pairs.
        /// </summary>
        public const string HelpID_Paraffins_by_Weight = "255";
        public const string HelpID_Paraffins_by_Volume = "256";
        public const string HelpID_Saturates_by_Volume = "257";
        public const string HelpID_Saturates_by_Weight = "258";
        public const string HelpID_Resins_by_Volume = "259";
        public const string HelpID_Carbon_by_Weight = "260";
        public const string HelpID_Resins_by_Weight = "261";
        /// <summary>
        /// Several properties appear both as a base name and with an _Index suffix, and the two
        /// values are far apart. For example, Cloud_Point_Index is "262" while Cloud_Point is
        /// "273", Smoke_Point_Index is "269" while Smoke_Point is "245", and Freeze_Point_Index is
        /// "270" while Freeze_Point is "302".
        /// </summary>
        public const string HelpID_Cloud_Point_Index = "262";
        public const string HelpID_Pour_Point_Index = "263";
        public const string HelpID_Flash_Point_Index = "264";
        public const string HelpID_Diesel_Index = "265";
        public const string HelpID_Penetration_Index = "266";
        public const string HelpID_Refractive_Index = "267";
        public const string HelpID_Cetane_Index = "268";
        public const string HelpID_Smoke_Point_Index = "269";
        public const string HelpID_Freeze_Point_Index = "270";
        public const string HelpID_Cold_Properties = "271";
        public const string HelpID_Pour_Point = "272";
        public const string HelpID_Cloud_Point = "273";
        public const string HelpID_Cloud_Filter_Plug_Point = "274";
        public const string HelpID_Softening_Point = "275";
        public const string HelpID_Penetration = "276";
        public const string HelpID_Flammibility_Properties = "277";
        public const string HelpID_Flash_Point = "278";
        public const string HelpID_True_Vapor_Pressure = "279";
        public const string HelpID_Physical_and_Transport_Properties = "280";
        /// <summary>
        /// This _CutCrudes variant of the cut distillation plot holds "281". The individual-assay
        /// and summary-form variants hold "57" and "58", so the three are separate values.
        /// </summary>
        public const string HelpID_Generating_Cut_Distillation_Plot_CutCrudes = "281";
        public const string HelpID_Generating_Plots_from_the_Cut_Crudes_Form = "282";
        public const string HelpID_Context_Menu_Options = "283";
        public const string HelpID_Plots = "284";
        public const string HelpID_Forms = "285";
        public const string HelpID_Tabs = "286";
        public const string HelpID_Case_View = "287";
        public const string HelpID_Selecting_Column = "288";
        public const string HelpID_Component_Popup_Window = "289";
        public const string HelpID_Property_Popup_Window = "290";
        public const string HelpID_Displaying_Volume_X_Axis = "291";
        public const string HelpID_Showing_Input_Data = "292";
        public const string HelpID_Importing_Assays_from_CRU_File = "293";
        public const string HelpID_Hydrogen_by_Weight = "294";
        public const string HelpID_C_To_H_Ratio_by_Weight = "295";
        /// <summary>
        /// Thiophenes_by_Volume ("296") and Thiophenes_by_Weight ("297") are separate from the
        /// Thiophenes_ ring-count constants further down, which hold "510" to "523".
        /// </summary>
        public const string HelpID_Thiophenes_by_Volume = "296";
        public const string HelpID_Thiophenes_by_Weight = "297";
        public const string HelpID_CsubA_by_Weight = "298";
        public const string HelpID_CsubP_by_Weight = "299";
        public const string HelpID_CsubN_by_Weight = "300";
        public const string HelpID_References = "301";
        public const string HelpID_Freeze_Point = "302";
        public const string HelpID_Displaying_the_Same_Index_Property_Multiple_Times_With_Different_Calculation_Methods = "303";
        public const string HelpID_Displaying_the_Same_Property_Multiple_Times_in_Different_Units = "304";
        public const string HelpID_Adding_New_Assay_to_the_Cut_Crudes_Form = "305";
        public const string HelpID_Saving_Different_Assays_to_the_Assay_Library_Using_the_Same_PIMS_Code = "306";
        public const string HelpID_Finding_a_Crude = "307";
        public const string HelpID_Setting_Up_and_Running_the_Evaluation = "308";
        /// <summary>
        /// RON_Clear holds "309" here, far from the other Clear and Leaded octane constants at
        /// "239" to "243".
        /// </summary>
        public const string HelpID_RON_Clear = "309";
        public const string HelpID_Editing_Methods_from_the_Property_Manager_Form = "310";
        public const string HelpID_Accepting_the_New_Assays_to_the_PIMS_Model = "311";
        public const string HelpID_Reviewing_the_Results = "312";
        public const string HelpID_Saving_the_Results_As_an_Excel_File = "313";
        public const string HelpID_Evaluation_Form = "314";
        public const string HelpID_Find_Crude_Tab = "315";
        public const string HelpID_Setup_Evaluation_Tab = "316";
        public const string HelpID_Results_Tab = "317";
        public const string HelpID_Segments_and_Compounds = "318";
        public const string HelpID_Molecular_Profile_Evaluation = "319";
        public const string HelpID_Molecular_Profile_Optimization = "320";
        public const string HelpID_Selecting_a_Profile = "321";
        public const string HelpID_Modifying_Profile_Parameters = "322";
        public const string HelpID_Running_an_Evaluation = "323";
        public const string HelpID_Running_Data_Regression = "324";
        public const string HelpID_Enabling_Data_Regression = "325";
        public const string HelpID_Specifying_Parameters_for_Data_Regression_Manually = "326";
        public const string HelpID_Specifying_the_Data_Tab_Manually = "327";
        public const string HelpID_Setting_Up_Regression_Automatically = "328";
        public const string HelpID_Running_Data_Regression_from_the_Assays_Summary_Node = "329";
        public const string HelpID_Saving_a_Profile = "330";
        public const string HelpID_Generating_MC_Property_Plot = "331";
        public const string HelpID_MC_Property_Plot = "332";
        public const string HelpID_Residual_Plot = "333";
        public const string HelpID_Segment_Probability_Distribution_Plot = "334";
        public const string HelpID_Selecting_a_Compound_Class = "335";
        public const string HelpID_Selecting_a_Segment = "336";
        public const string HelpID_Segment_Group = "337";
        /// <summary>
        /// Generating_Residual_Plot ("338") has an _AssaysSummary variant that holds "539" near the
        /// end of the class. Generating_Molecule_Distribution_Plot likewise has one that holds
        /// "540". The plain and suffixed names are separate values.
        /// </summary>
        public const string HelpID_Generating_Residual_Plot = "338";
        public const string HelpID_Generating_Segment_Probability_Distribution_Plot = "339";
        public const string HelpID_Molecular_Methods_Form = "340";
        public const string HelpID_Parameters_Tab = "341";
        public const string HelpID_Data_Tab = "342";
        public const string HelpID_Parameter_Results_Tab = "343";
        public const string HelpID_Residuals_and_Summaries_Tab = "344";
        public const string HelpID_Search_Profile_Dialog_Box = "345";
        public const string HelpID_Regression_Specification_Pop_Up_Window = "346";
        public const string HelpID_Run_Regression_Dialog_Box = "347";
        public const string HelpID_Initial_Parameter_Values_for_Molecular_Characterization = "348";
        public const string HelpID_Assay_and_Property_Group = "349";
        public const string HelpID_Other_Properties = "350";
        public const string HelpID_AnilinePoint = "351";
        public const string HelpID_AnilineGravityProduct = "352";
        public const string HelpID_Contaminants_Group_Properties = "353";
        public const string HelpID_AromaticityFactor = "354";
        public const string HelpID_N_2A = "355";
        public const string HelpID_N_A = "356";
        public const string HelpID_VABP = "357";
        public const string HelpID_WABP = "358";
        public const string HelpID_Rename_Assay_for_PIMS_Dialog_Box = "359";
        public const string HelpID_Manually_Map_Assay_Dialog_Box = "360";
        public const string HelpID_Selecting_a_Map_Assay_Manually = "361";
        public const string HelpID_Aspen_Assay_Manager_Dialog_Box = "362";
        public const string HelpID_Mapping_Crudes = "363";
        public const string HelpID_PIMS_Formula_Property_Mapping_Dialog_Box = "364";
        public const string HelpID_PIMS_Assay_Table_Management = "365";
        public const string HelpID_Adding_an_Assay_Table = "366";
        public const string HelpID_Add_Excel_File_Dialog_Box = "367";
        public const string HelpID_Opening_an_Assay_Table = "368";
        public const string HelpID_Suppressing_an_Assay_Table = "369";
        public const string HelpID_Removing_an_Assay_Table = "370";
        public const string HelpID_Adding_Formula_Property_Manually = "371";
        public const string HelpID_Adding_Formula_Property_from_the_PIMS_to_Assay_Manager_Mapping_Dialog_Box = "372";
        public const string HelpID_Adding_Formula_Property_from_the_Cut_Crudes_Form = "373";
        public const string HelpID_Editing_the_Formula_from_the_PIMS_Formula_Property_Mapping_Dialog_Box = "374";
        public const string HelpID_Editing_Methods_from_the_PIMS_to_Assay_Manager_Mapping_Dialog_Box = "375";
        public const string HelpID_Editing_Methods_from_the_Cut_Crudes_Form = "376";
        public const string HelpID_New_Property_Dialog_Box = "377";
        public const string HelpID_Edit_User_Defined_Methods_Dialog_Box = "378";
        public const string HelpID_Edit_Formula_Panel = "379";
        public const string HelpID_Downloading_Assays = "380";
        public const string HelpID_Download_Assays_Form = "381";
        public const string HelpID_Assay_Download_Confirmation_Dialog_Box = "382";
        public const string HelpID_Download_Assays_Progress_Dialog_Box = "383";
        public const string HelpID_Import_Assay_Data_from_Files_Dialog_Box = "384";
        public const string HelpID_Adding_External_Assays_to_the_Custom_Assay_Library = "385";
        public const string HelpID_Build_Assay_Library_Offline_Complete_Dialog_Box = "386";
        public const string HelpID_Molecule_Distribution_Plot = "387";
        public const string HelpID_Generating_Molecule_Distribution_Plot = "388";
        public const string HelpID_Selecting_Classes = "389";
        public const string HelpID_Select_Class_Dialog_Box = "390";
        public const string HelpID_Defining_Data_Source = "391";
        public const string HelpID_Data_Source_Group = "392";
        public const string HelpID_Exporting_Assays = "393";
        public const string HelpID_Options_Dialog_Box = "394";
        public const string HelpID_Characterizing_Assays_from_the_Input_Assay_Form = "395";
        public const string HelpID_Using_the_Setup_Wizard_to_Manage_PIMS_Assays = "396";
        public const string HelpID_Defining_Cut_Points = "397";
        public const string HelpID_Mapping_Properties = "398";
        public const string HelpID_Transferring_Data = "399";
        public const string HelpID_Characterizing_Assays = "400";
        public const string HelpID_PIMS_Tables_Home_Ribbon = "401";
        public const string HelpID_Model_Assays_Home_Ribbon = "402";
        public const string HelpID_Libraries_Home_Ribbon = "403";
        public const string HelpID_Tree_Views_Overview = "404";
        public const string HelpID_PIMS_Tables_Tree = "405";
        public const string HelpID_Model_Assays_Tree = "406";
        public const string HelpID_Libraries_Tree = "407";
        /// <summary>
        /// This _CutCrudes variant holds "408", the third of the Add_Assay_Dialog_Box constants,
        /// after "1" for _Blend and "218" for _NewAssay.
        /// </summary>
        public const string HelpID_Add_Assay_Dialog_Box_CutCrudes = "408";
        public const string HelpID_Performing_Flash_Assay_Characterization = "409";
        public const string HelpID_Flash_Assay_Data_for_Whole_Crude_Dialog_Box = "410";
        public const string HelpID_Migrate_Custom_Library_Dialog_Box = "411";
        public const string HelpID_Pure_Components_Can_Be_Predicted_Without_Input = "412";
        public const string HelpID_Entering_Adjustments = "413";
        public const string HelpID_Property_Cut_Map_Adjustments_Formula_Entry_Dialog_Box = "414";
        public const string HelpID_Removing_Information_from_the_Cut_Crudes_Form = "415";
        public const string HelpID_Excel_Import_File_Format = "416";
        public const string HelpID_Select_Assays_to_be_Imported_Dialog_Box = "417";
        /// <summary>
        /// These light-stream and heavy-stream constants run from "418" to "442" without a gap.
        /// Defining_Assay_Cuts_HeavyStream is not among them, because it holds "526" well below.
        /// Most heavy-stream names end in HeavyStream, but two end in HeavyStreams, so each
        /// identifier has to be spelled exactly as declared.
        /// </summary>
        public const string HelpID_Backblending_Input_Form = "418";
        public const string HelpID_Working_with_the_BackBlending_Input_Form = "419";
        public const string HelpID_Completing_the_Light_Streams_Tab = "420";
        public const string HelpID_Defining_Assay_Cuts_BackBlending = "421";
        public const string HelpID_Creating_Assay_Cuts_LightStream = "422";
        public const string HelpID_Modifying_Assay_Cuts_LightStream = "423";
        public const string HelpID_Removing_Assay_Cuts_LightStream = "424";
        public const string HelpID_Defining_Pure_Components_LightStream = "425";
        public const string HelpID_Selecting_Pure_Components_LightStream = "426";
        public const string HelpID_Modifying_Pure_Components_LightStream = "427";
        public const string HelpID_Removing_Pure_Components_LightStream = "428";
        public const string HelpID_Entering_Assay_Data_LightStream = "429";
        public const string HelpID_Completing_the_Heavy_Streams_Tab = "430";
        public const string HelpID_Creating_Assay_Cuts_HeavyStream = "431";
        public const string HelpID_Modifying_Assay_Cuts_HeavyStream = "432";
        public const string HelpID_Removing_Assay_Cuts_HeavyStream = "433";
        public const string HelpID_Defining_Distillation_Percentage_HeavyStream = "434";
        public const string HelpID_Inserting_Distillation_Percentage_HeavyStream = "435";
        public const string HelpID_Modifying_Distillation_Percentage_HeavyStreams = "436";
        public const string HelpID_Removing_Distillation_Percentage_HeavyStream = "437";
        public const string HelpID_Defining_Assay_Properties_HeavyStreams = "438";
        public const string HelpID_Selecting_Assay_Properties_HeavyStream = "439";
        public const string HelpID_Modifying_Assay_Properties_HeavyStream = "440";
        public const string HelpID_Removing_Assay_Properties_HeavyStream = "441";
        public const string HelpID_Entering_Assay_Data_HeavyStream = "442";
        public const string HelpID_Set_New_Cut_Dialog_Box = "443";
        public const string HelpID_Specifying_Advanced_Settings = "444";
        public const string HelpID_Edit_Property_Distribution_Parameters_for_AssayName_Dialog_Box = "445";
        public const string HelpID_Retrieving_PIMS_Data = "446";

        /// <summary>
        /// The blank line above does not skip a number: the previous constant holds "446" and this
        /// one "447", running to "455". The form and dialog constants after the next blank lines
        /// continue at "456" through "460", so blank lines in this class only separate groups of
        /// names.
        /// </summary>
        public const string HelpID_Managing_Custom_Assay_Libraries = "447";
        public const string HelpID_Creating_a_Custom_Assay_Library = "448";
        public const string HelpID_Adding_a_Custom_Assay_Library = "449";
        public const string HelpID_Modifying_a_Custom_Assay_Library = "450";
        public const string HelpID_Adding_Creators = "451";
        public const string HelpID_Deleting_Creators = "452";
        public const string HelpID_Deleting_a_Custom_Assay_Library = "453";
        public const string HelpID_Removing_a_Custom_Assay_Library = "454";
        public const string HelpID_Adding_Assays_to_a_Custom_Assay_Library = "455";



        public const string HelpID_Manage_Custom_Libraries_Form = "456";
        public const string HelpID_Create_Custom_Library_Dialog_Box = "457";
        public const string HelpID_Add_Custom_Library_Dialog_Box = "458";
        public const string HelpID_Modify_Custom_Library_Dialog_Box = "459";
        public const string HelpID_Select_Custom_Library_Dialog_Box = "460";

        /// <summary>
        /// The ring-count constants hold "461" through "523" without a gap. C# identifiers are
        /// case-sensitive, and the casing here varies (Arom_1RingByWt next to AROM_3RINGBYWT), so a
        /// reference must match exactly. Some names differ only by an underscore and still carry
        /// different values: AROM_4RINGBYWT is "464" but AROM_4_RINGBYWT is "465", and
        /// HydroArom_1A3NByWt is "473" but HydroArom_1A3_NByWt is "478".
        /// </summary>
        public const string HelpID_Arom_1RingByWt = "461";
        public const string HelpID_Arom_2RingByWt = "462";
        public const string HelpID_AROM_3RINGBYWT = "463";
        public const string HelpID_AROM_4RINGBYWT = "464";
        public const string HelpID_AROM_4_RINGBYWT = "465";
        public const string HelpID_NAPHTHENES_1RINGBYWT = "466";
        public const string HelpID_NAPHTHENES_2RINGBYWT = "467";
        public const string HelpID_Naphthenes_3RingByWt = "468";
        public const string HelpID_Naphthenes_4RingByWt = "469";
        public const string HelpID_Naphthenes_4_RingByWt = "470";
        public const string HelpID_HydroArom_1A1NByWt = "471";
        public const string HelpID_HydroArom_1A2NByWt = "472";
        public const string HelpID_HydroArom_1A3NByWt = "473";
        public const string HelpID_HydroArom_Naphthalene1NByWt = "474";
        public const string HelpID_HydroArom_FluoreneByWt = "475";
        public const string HelpID_HydroArom_2A2NByWt = "476";
        public const string HelpID_HydroArom_3A1NByWt = "477";
        public const string HelpID_HydroArom_1A3_NByWt = "478";
        public const string HelpID_HydroArom_2A2_NByWt = "479";
        public const string HelpID_HydroArom_3A1_NByWt = "480";
        public const string HelpID_HydroArom_3_AByWt = "481";
        /// <summary>
        /// The NeutralNitrogen constants hold "482" to "495". As in the block above, the versions
        /// with and without an underscore are separate: 2A1NByWt is "490" while 2A1_NByWt is "492",
        /// and 1A2NByWt is "491" while 1A2_NByWt is "493".
        /// </summary>
        public const string HelpID_NeutralNitrogen_0A0NByWt = "482";
        public const string HelpID_NeutralNitrogen_1AByWt = "483";
        public const string HelpID_NeutralNitrogen_2AByWt = "484";
        public const string HelpID_NeutralNitrogen_3AByWt = "485";
        public const string HelpID_NeutralNitrogen_1NByWt = "486";
        public const string HelpID_NeutralNitrogen_2NByWt = "487";
        public const string HelpID_NeutralNitrogen_3NByWt = "488";
        public const string HelpID_NeutralNitrogen_1A1NByWt = "489";
        public const string HelpID_NeutralNitrogen_2A1NByWt = "490";
        public const string HelpID_NeutralNitrogen_1A2NByWt = "491";
        public const string HelpID_NeutralNitrogen_2A1_NByWt = "492";
        public const string HelpID_NeutralNitrogen_1A2_NByWt = "493";
        public const string HelpID_NeutralNitrogen_3_AByWt = "494";
        public const string HelpID_NeutralNitrogen_0A3_NByWt = "495";
        /// <summary>
        /// The BasicNitrogenRing constants hold "496" to "509". They list 1NByWt before 1AByWt,
        /// which is the reverse of the NeutralNitrogen order, so the same suffix sits at a
        /// different offset in each family. For example, 1AByWt is "483" there but "498" here.
        /// </summary>
        public const string HelpID_BasicNitrogenRing_0A0NByWt = "496";
        public const string HelpID_BasicNitrogenRing_1NByWt = "497";
        public const string HelpID_BasicNitrogenRing_1AByWt = "498";
        public const string HelpID_BasicNitrogenRing_1A1NByWt = "499";
        public const string HelpID_BasicNitrogenRing_2AByWt = "500";
        public const string HelpID_BasicNitrogenRing_2NByWt = "501";
        public const string HelpID_BasicNitrogenRing_2A1NByWt = "502";
        public const string HelpID_BasicNitrogenRing_1A2NByWt = "503";
        public const string HelpID_BasicNitrogenRing_3AByWt = "504";
        public const string HelpID_BasicNitrogenRing_3NByWt = "505";
        public const string HelpID_BasicNitrogenRing_2A1_NByWt = "506";
        public const string HelpID_BasicNitrogenRing_1A2_NByWt = "507";
        public const string HelpID_BasicNitrogenRing_3_AByWt = "508";
        public const string HelpID_BasicNitrogenRing_0A3_NByWt = "509";
        /// <summary>
        /// The Thiophenes ring constants hold "510" to "523". Near the end of this family 1A2_NByWt
        /// ("520") comes before 2A1_NByWt ("521"), the reverse of the BasicNitrogenRing order
        /// ("506" then "507"). Computing a value from its position in another family gives the
        /// wrong number.
        /// </summary>
        public const string HelpID_Thiophenes_0A0NByWt = "510";
        public const string HelpID_Thiophenes_1AByWt = "511";
        public const string HelpID_Thiophenes_1NByWt = "512";
        public const string HelpID_Thiophenes_1A1NByWt = "513";
        public const string HelpID_Thiophenes_2AByWt = "514";
        public const string HelpID_Thiophenes_2NByWt = "515";
        public const string HelpID_Thiophenes_2A1NByWt = "516";
        public const string HelpID_Thiophenes_1A2NByWt = "517";
        public const string HelpID_Thiophenes_3AByWt = "518";
        public const string HelpID_Thiophenes_3NByWt = "519";
        public const string HelpID_Thiophenes_1A2_NByWt = "520";
        public const string HelpID_Thiophenes_2A1_NByWt = "521";
        public const string HelpID_Thiophenes_3_AByWt = "522";
        public const string HelpID_Thiophenes_0A3_NByWt = "523";

        
        /// <summary>
        /// AromaticCarbon_Ca ("524") and NaphthenicCarbon_Cn ("525") are separate from the C13_NMR_
        /// constants of similar names below, which hold "561" and "563".
        /// </summary>
        public const string HelpID_AromaticCarbon_Ca = "524";
        public const string HelpID_NaphthenicCarbon_Cn = "525";

        /// <summary>
        /// This heavy-stream constant holds "526", apart from the other heavy-stream constants,
        /// which hold "431" to "442".
        /// </summary>
        public const string HelpID_Defining_Assay_Cuts_HeavyStream = "526";

        public const string HelpID_Library_Profiles_Table = "527";

        public const string HelpID_Liquid_Density_X_C = "528";
        public const string HelpID_WatsonK = "529";
        public const string HelpID_Molecular_Information = "530";

        public const string HelpID_PONA_and_Composition_Properies = "531";

        /// <summary>
        /// The tower constants hold "532" to "534". The line after them holds "535" and continues
        /// the same run of values, though its name belongs with Select_Property_Dialog_Box ("121").
        /// </summary>
        public const string HelpID_Add_Tower_Dialog_Box = "532";
        public const string HelpID_Rename_Tower_Dialog_Box = "533";
        public const string HelpID_Multi_Tower_Cutting_Schemes = "534";
        public const string HelpID_Select_Property_Dialog_Box_ConventionalCharacterization = "535";

        public const string HelpID_StdGasDensity = "536";
        public const string HelpID_Yields_Group_Properties = "537";

        /// <summary>
        /// These _AssaysSummary plot variants hold "538" to "540", each separate from its
        /// unsuffixed counterpart earlier in the class.
        /// </summary>
        public const string HelpID_Generating_an_MC_Property_Profile_Plot_AssaysSummary = "538";
        public const string HelpID_Generating_Residual_Plot_AssaysSummary = "539";
        public const string HelpID_Generating_Molecule_Distribution_Plot_AssaysSummary = "540";

        /// <summary>
        /// These three names and the two after the next blank line have no HelpID_ prefix, unlike
        /// the rest of the class. Their values still continue the same run, "541" to "545".
        /// Property_Map_Tab_Mapping below holds "544" while HelpID_Property_Map_Tab_Mapping holds
        /// "206", so the prefix alone separates two different values.
        /// </summary>
        public const string Using_Assay_Management_with_a_PIMS_Model_for_the_First_Time = "541";
        public const string Using_Assay_Management_with_a_PIMS_Model_Subsequently = "542";
        public const string Refreshing_PIMS_Data_Starting_Over = "543";

        public const string Property_Map_Tab_Mapping = "544";
        public const string Completing_the_Option_Tab = "545";

        /// <summary>
        /// The report wizard constants hold "546" to "552" in line order without a gap.
        /// </summary>
        public const string HelpID_Assay_Report_Setup_Wizard= "546";
        public const string HelpID_Select_Assays_Assay_Report_Wiz = "547";
        public const string HelpID_Select_Assay_Attributes_Assay_Report_Wiz = "548";
        public const string HelpID_Set_WC_Props_Assay_Report_Wiz = "549";
        public const string HelpID_Define_Cuts_Props_Assay_Report_Wiz = "550";
        public const string HelpID_Define_Cut_Prop_Map_Assay_Report = "551";
        public const string HelpID_Generate_Assay_Report = "552";

        /// <summary>
        /// These hold "553" to "556". The two Generating_an_MC_DBE_Plot variants are "554" for the
        /// summary form and "555" for an individual assay, and MC_DBE_Plot itself is "556".
        /// </summary>
        public const string HelpID_Calibrating_the_Fractionation_Model = "553";
        public const string HelpID_Generating_an_MC_DBE_Plot_AssaysSummary = "554";
        public const string HelpID_Generating_an_MC_DBE_Plot_for_an_Individual_Assay = "555";
        public const string HelpID_MC_DBE_Plot = "556";

        public const string HelpID_Advanced_Analytical_Data = "557";

        /// <summary>
        /// The values "558" to "565" run without a gap. The five C13_NMR_ constants hold "561" to
        /// "565" in the order aromatic, isoparaffinic, naphthenic, n-paraffinic, paraffinic.
        /// </summary>
        public const string HelpID_Select_Segments_to_Convert_to_Discrete_Distribution_Dialog_Box = "558";
        public const string HelpID_Specifying_Advanced_Analytical_Data = "559";
        public const string HelpID_Add_Cut_Dialog_Box = "560";
        public const string HelpID_C13_NMR_AromaticCarbon_Ca = "561";
        public const string HelpID_C13_NMR_IsoparaffinicCarbon_Cip = "562";
        public const string HelpID_C13_NMR_NaphthenicCarbon_Cn = "563";
        public const string HelpID_C13_NMR_NparaffinicCarbon_Cnp = "564";
        public const string HelpID_C13_NMR_ParaffinicCarbon_Ctp = "565";

        /// <summary>
        /// These three constants reuse values already held just above: "561" is also
        /// C13_NMR_AromaticCarbon_Ca, "563" is C13_NMR_NaphthenicCarbon_Cn, and "564" is
        /// C13_NMR_NparaffinicCarbon_Cnp. Because the values are plain strings, any comparison by
        /// value treats each pair as equal. A switch over these constants cannot list both members
        /// of a pair as case labels, since duplicate case labels do not compile.
        /// </summary>
        public const string HelpID_Add_Property_Description_Dialog = "561" ;
        public const string HelpID_Managing_Properties_and_Descriptions_AssayLibrary = "563";
        public const string HelpID_Cut_Property_Dialog_Box_AddProperty = "564";

        // assay export to PIMS as CSV
        public const string HelpID_Select_Assays_For_PIMSCSV = "566";
        /// <summary>
        /// With the line before, these four hold "566" to "569". They continue from "565", the
        /// highest value reached by the C13_NMR_ constants, so the reused values in the block above
        /// do not shift this numbering.
        /// </summary>
        public const string HelpID_Map_Components_For_PIMSCSV = "567";
        public const string HelpID_Map_Fixed_Properties_For_PIMSCSV = "568";
        public const string HelpID_Export_Files_For_PIMSCSV = "569";

        /// <summary>
        /// These four dialog constants hold "570" to "573", the highest values in the rising
        /// sequence.
        /// </summary>
        public const string HelpID_Check_Assays_DialogBox = "570";
        public const string HelpID_GenerateChevronLibraryDialogBox = "571";
        public const string HelpID_Confirmation_DialogBox = "572";
        public const string HelpID_ProgressBar_DialogBox = "573";

        /// <summary>
        /// This last constant holds "824", well beyond "573". No constant in this class holds any
        /// value from "574" to "823".
        /// </summary>
        public const string HelpID_CommercialLibraryDialogBox = "824";
    }
}
