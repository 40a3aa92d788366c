/*
 * Declares int-returning operations on the places list, whose entries are identified by a
 * Peru.Uri. AddEntry pairs that URI with an icon and a caption, and SelectEntry takes the same URI
 * type.
 */
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Peru;
using System;

namespace Photooptimizer.Interop.classes
{
    public interface IPlacesListActionHandler
    {
        int RemoveAllEntries(); // POS_ListAction_Places_Handler_RemoveAllEntries
        int DoLayout(); // POS_ListAction_Places_Handler_DoLayout
        int Invalidate(); // POS_ListAction_Places_Handler_Invalidate
        int AddEntry(Peru.Uri itemUri, PO_ImageObject Icon, string sText); // POS_ListAction_Places_Handler_AddEntry
        int SelectEntry(Peru.Uri uri); // POS_ListAction_Places_Handler_SelectEntry
    }
}
