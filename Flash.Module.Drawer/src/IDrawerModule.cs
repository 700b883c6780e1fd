using System;
using System.Collections.Generic;
using Flash.Common.ServiceResponse;
using Flash.DataModel.Modules;
using Flash.Driver.TwoStateArm;
using Flash.Module.Common;
using Flash.Features.Business.Maintenance.SelfTesting.Abstractions;

namespace Flash.Module.Drawer
{
    public interface IDrawerModule : 
        IDrawerState,
        IModule<DrawerModuleState>,
        IModuleWithHome,
        ISelfTestModule
    {
        /// <summary>
        /// Action is performed when User pressed Drawer Button
        /// </summary>
        event EventHandler<DrawerButtonPressedEventArgs> DrawerButtonPressed;

        /// <summary>
        /// Action is performed when Drawer was pushed
        /// </summary>
        event EventHandler<DrawerPushedEventArgs> DrawerPushed;

        /// <summary>
        /// Action is performed when Drawer's slots status changed (from Normal to Error State or opposite way)
        /// </summary>
        event EventHandler<DrawerSlotStatusChanged> DrawerSlotStatusChanged;

        Axis1DTwoStateArm DrawerArm { get; }
        List<Interfaces.IDrawerSlot> Slots { get; }

        /// <summary>
        /// Generic error code to use inside State -> ErrorState
        /// </summary>  
        ServiceResponseCode GenericErrorCode { get; }

        /// <summary>  
        /// Check if need to eject  
        /// </summary>  
        void Eject();

        void Initialize();
        
        /// <summary>
        /// Check is any plate present in specific slot.
        /// </summary>
        bool IsPlateExist(int slotIndex);

        /// <summary>  
        /// Check is any plate present in specific slot.  
        /// </summary>  
        bool IsPlateExist(int slotIndex, out ServiceResponseCode errorCode);

        /// <summary>
        /// Check is seal present in specific slot.
        /// </summary>
        bool? IsTopSealExist(int slotIndex, out ServiceResponseCode errorCode);

        /// <summary>
        /// Check is any plate present in all slots
        /// </summary>
        void PerformPlateRecognitionInSlots();

        void SetPlateRecognitionInSlots(IReadOnlyCollection<bool?> platePresence);

        /// <summary>
        /// Update DistanceMeasurements  
        /// </summary>  
        void ReadCurrentToFSensorsValues(bool clear = false);

        /// <summary>  
        /// Retract any pushed to side drawer back
        /// </summary>  
        void Retract();

        /// <summary>  
        /// Prepare for shutdown  
        /// </summary>  
        void Shutdown();

        void UpdateDrawerPlatesStatusFile();

        void ClearErrorsForAllSlots();
    }
}
