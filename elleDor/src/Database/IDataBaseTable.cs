/*
 * Columns shared by stored records: identity, creation and change audit, and inactive and sync
 * flags kept as ints.
 */
using System;

namespace elleDor.Database
{
    public interface IDataBaseTable
    {
		int ID { get; set; }
		DateTime CreationDate { get; set; }
		String CreationUser { get; set; }
		DateTime ChangeDate { get; set; }
		String ChangeUser { get; set; }
		int InActive { get; set; }
		int IsSynced { get; set; }
        
    }
}
