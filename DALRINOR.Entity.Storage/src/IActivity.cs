/*
 * Declares an activity entity contract combining database, model, display, change-notification and
 * disposal roles with a settable occurrence date.
 */
using DALRINOR.Common.PCL;
using DALRINOR.Common.DB.PCL;
using System;
using System.ComponentModel;

namespace DALRINOR.Entity.Storage
{
    public interface IActivity : IDatabaseEntity, IEntityModel, IDisplayModel, INotifyPropertyChanged, IDisposable
    {
        DateTime OccurrenceDate { get; set; }
    }
}
