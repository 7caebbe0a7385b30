/*
 * Maps the display name of an access right to the key the security server uses for it, for example
 * "TRANSFER PROJECT TO PLC" to "download_prog". The lookup normalizes the input by trimming and
 * upper-casing it, so callers can pass names in any letter case with stray spaces or tabs around
 * them.
 */
using System;
using System.Collections.Generic;

namespace SecurityServices.CsConfigMgr
{
    /// <summary>
    /// Static holder: both the table and the lookup method are static, so all callers share one
    /// table.
    /// </summary>
    public static class WrapperTranslateAccessRight
    {

        /// <summary>
        /// Every key is upper case, with words separated by single spaces, and the dictionary uses
        /// the default ordinal, case-sensitive comparer. Lookups therefore match only after
        /// TranslateAccessRight has upper-cased its input. The values keep the exact spelling the
        /// server expects, including mixed case and details such as the double underscore in
        /// "Task_cycle_time__modification", so they must not be normalized. The initializer calls
        /// Add for each pair, so a repeated key would throw when the class is first used. The field
        /// is public and not readonly, so other code can add, replace or remove entries, and every
        /// lookup sees those changes.
        /// </summary>
        public static Dictionary<string, string> dictTranslateAccessRight = new Dictionary<string, string>()
        {
                        { "CREATE A NEW PROJECT", "new_appli"},
                        { "OPEN AN EXISTING PROJECT", "open_appli"},
                        { "SAVE A PROJECT", "save_appli"},
                        { "SAVE AS A PROJECT", "save_as_appli"},
                        { "IMPORT A PROJECT", "import_appli"},
                        { "BUILD OFF-LINE", "build_off_line"},
                        { "BUILD ON-LINE STOP", "build_stop"},
                        { "BUILD ON-LINE RUN", "build_run"},
                        { "START STOP OR INITIALIZE THE PLC", "run_stop_init_plc"},
                        { "UPDATE INIT VALUES WITH CURRENT VALUES", "update_initvalues" },
                        { "TRANSFER PROJECT FROM PLC", "upload_prog"},
                        { "TRANSFER PROJECT TO PLC", "download_prog"},
                        { "TRANSFER DATA VALUES FROM FILE TO PLC", "download_data"},
                        { "RESTORE PROJECT BACKUP IN PLC", "copy_flash_prog"},
                        { "SAVE TO PROJECT BACKUP IN PLC", "copy_prog_flash"},
                        { "SET ADDRESS", "modify_plc_adr"},
                        { "MODIFY OPTIONS", "Modify_tool_Preferences"},
                        { "MODIFY VARIABLE VALUES", "Modify_variable_values"},
                        { "FORCE INTERNAL BITS", "Force_internal_bits"},
                        { "FORCE OUTPUTS", "Force_outputs"},
                        { "FORCE INPUTS", "Force_inputs"},
                        { "TASK MANAGEMENT", "Start_stop_init_tasks"},
                        { "TASK CYCLE TIME MODIFICATION", "Task_cycle_time__modification"},

                        //Diag
                        { "SUPPRESS MESSAGE IN DIAG VIEWER", "Suppress_message_in_viewer"},
                        { "DEBUG EXECUTABLE", "Debug_executable"},

                        //Application
                        { "REPLACE PROJECT VARIABLE", "Replace_application_variable"},
                        { "CREATE LIBRARIES OR FAMILIES", "Create_libraries_or_families"},
                        { "DELETE LIBRARIES OR FAMILIES", "Delete_libraries_or_families"},
                        { "PUT OBJECT INTO LIBRARY", "Insert_object_into_family"},
                        { "DELETE OBJECT FROM LIBRARY", "Delete_objet_from_family"},
                        { "GET OBJECT FROM LIBRARY", "Import_object_from_family"},
                        { "MODIFY DOCUMENTATION", "Modify_documentation"},
                        { "MODIFY FUNCTIONAL VIEW", "Modify_functional_view"},
                        { "MODIFY ANIMATION TABLES", "Modify_animation_tables"},
                        { "MODIFY CONSTANT VALUES", "Modify_application_constants"},
                        { "MODIFY PROGRAM STRUCTURE", "Modify_executable_code_structure"},
                        { "MODIFY PROGRAM SECTIONS", "Modify_executable_code"},
                        { "MODIFY PROJECT SETTINGS", "Modify_Application_options"},

                        //Variables
                        { "VARIABLE ADD REMOVE", "Variable_AddRemove"},
                        { "VARIABLE MAIN ATTRIBUTES MODIFICATION", "Variable_Main_Attributes_modification"},
                        { "VARIABLE MINOR ATTRIBUTES MODIFICATION", "Variable_Minor_Attributes_modification"},

                        //DDT
                        { "DDT ADD REMOVE", "DDT_AddRemove"},
                        { "DDT MODIFICATION", "DDT_modification"},

                        //DFB
                        { "DFB TYPE ADD REMOVE", "DFB_type_AddRemove"},
                        { "DFB TYPE STRUCTURE MODIFICATION", "DFB_type_structure_modification"},
                        { "DFB TYPE SECTIONS MODIFICATION", "DFB_type_code_modification"},
                        { "DFB INSTANCE MODIFICATION", "DFB_instance_Modification"},
                        { "DFB INSTANCE MINOR ATTRIBUTES MODIFICATION", "DFB_instance_Minor_Attributes_modification"},

                        //IO management
                        { "MODIFY CONFIGURATION", "Modify_configuration"},
                        { "IO SNIFFING", "IO_sniffing"},
                        { "MODIFY THE IO CONFIGURATION", "Modify_IO"},
                        { "ADJUST THE IO", "Adjust_IO"},
                        { "SAVE PARAM", "Save_param"},
                        { "RESTORE PARAM", "Restore_param"},

                        //Screens
                        { "MODIFY SCREENS", "Modify_screens"},
                        { "MODIFY MESSAGES", "Modify_messages"},
                        { "ADD/REMOVE SCREENS OR FAMILIES", "Add_Remove_screens_or_families"},

                        //specific to application
                        { "CREATE OR MODIFY APPLICATION PASSWORD", "Create_modify_application_password"},
                        { "ENTER MAINTENANCE MODE", "Enter_Maintenance_mode"},
                        { "ADAPT AUTO-LOCK TIMEOUT", "Adapt_Auto_Lock_timeout"},

                        //Safety
                        { "MODIFY SAFETY VARIABLE VALUES", "Modify_safety_variable_values"},
                        { "SAFE TASK MANAGEMENT", "SAFE_task_management"},
                        { "SAFE TASK CYCLE TIME MODIFICATION", "SAFE_task_cycle_time_modification"},
                        { "REPLACE SAFETY PROJECT VARIABLE", "Replace_safety_project_variable"},
                        { "PUT OBJECT FROM SAFETY LIBRARY", "Put_object_from_safety_library"},
                        { "GET AN OBJECT FROM THE SAFETY LIBRARY", "Get_an_object_from_the_safety_library"},
                        { "MODIFY SAFETY CONSTANT VALUES", "Modify_safety_constant_values"},
                        { "MODIFY THE SAFETY PROGRAM STRUCTURE", "Modify_the_safety_program_structure"},
                        { "MODIFY SAFETY PROGRAM SECTIONS", "Modify_safety_program_sections"},

                        //Safety Variables
                        { "SAFETY VARIABLES ADD REMOVE", "Safety_Variables_add_remove"},
                        { "SAFETY VARIABLES MAIN ATTRIBUTES MODIFICATION", "Safety_Variables_Main_Attributes_Modification"},
                        { "SAFETY VARIABLES MINOR ATTRIBUTES MODIFICATION", "Safety_Variables_Minor_Attributes_Modification"},

                        //Safety DFB Type
                        { "SAFETY DFB TYPE ADD REMOVE", "Safety_DFB_Type_add_remove"},
                        { "SAFETY DFB TYPE STRUCTURE MODIFICATION", "Safety_DFB_Type_structure_modification"},
                        { "SAFETY DFB TYPE SECTION MODIFICATION", "Safety_DFB_Type_section_modification"},
                        { "SAFETY DFB TYPE INSTANCE MODIFICATION", "Safety_DFB_Type_instance_modification"},
                        { "SAFETY DFB TYPE MINOR ATTRIBUTES MODIFICATION", "Safety_DFB_Type_Minor_Attributes_Modification"},

                        //Safety IO management
                        { "MODIFY SAFETY CONFIGURATION", "Modify_safety_configuration"},
                        { "MODIFY THE SAFETY I/O CONFIGURATION", "Modify_the_safety_IO_configuration"},
                        { "ADJUST THE SAFETY I/O", "Adjust_the_safety_IO"},
                        { "MODIFY SAFETY PROJECT SETTINGS", "Modify_Safety_Application_options"},

                        { "SAFETY DDT MODIFICATION", "Safety_DDT_modification"},

                        // Construct DTM
                        { "DTM ENGINEERING", "DTM_engineering"},
                        { "DTM ONLINE ACCESS", "DTM_Online_Access"},
                        { "DTM VIEW", "DTM_View"},

                        //Security management
                        { "SECURITY MANAGEMENT", "supervisor"},
                        { "AUDIT", "Audit" },

                        //Security editor
                        { "CONFIRM", "Confirm" },
        };

        /// <summary>
        /// Returns true and sets key when the normalized name is in the table. Otherwise it returns
        /// false and key is null, the default for string. For example, " Open an existing
        /// project\t" becomes "OPEN AN EXISTING PROJECT" and yields "open_appli", while "Open
        /// existing project" with a double space does not match. Passing a null name throws
        /// NullReferenceException before the lookup.
        /// </summary>
        public static bool TranslateAccessRight(string name, out String key)
        {
            // Only spaces (0x20) and tabs (0x09) are trimmed, and only at the two ends; inner
            // spacing must already match the keys exactly. ToUpper uses the current culture, so
            // letters with culture-specific casing rules can map to a different upper-case form
            // than the keys use.
            String test = name.Trim('\x0020', '\x0009').ToUpper();
            // TryGetValue performs a single lookup and never throws for a missing key, which makes
            // false the normal result for an unknown right.
            return dictTranslateAccessRight.TryGetValue(test, out key);
        }
        
    }
}
