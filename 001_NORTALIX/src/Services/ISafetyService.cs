/*
 * Declares fetching the checklist items and saving a filled-in truck checklist, returning success.
 */
using System.Collections.Generic;
using NORTALIX.Models;

namespace NORTALIX.Services
{
    public interface ISafetyService
    {
        IEnumerable<CheckListModel> GetCheckList();

        bool SaveTruckCheckList(SaveCheckListModel SaveCheckList);
    }
}
