/*
 * Stand-in for Managed DirectX's Microsoft.DirectX.DirectInput, only the members OneSwitchMouse calls.
 * The game controller is the file named by STUB_JOYSTICK (see JoystickFile.cs): GetDevices lists it
 * while the file exists, Poll throws NotAcquiredException until Acquire, and CurrentJoystickState
 * reads the file, a pressed button having bit 0x80 set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Stubs;

namespace Microsoft.DirectX.DirectInput
{
    public enum DeviceClass { GameControl = 4 }

    [Flags]
    public enum EnumDevicesFlags { AllDevices = 0, AttachedOnly = 1 }

    [Flags]
    public enum CooperativeLevelFlags { Exclusive = 1, NonExclusive = 2, Foreground = 4, Background = 8 }

    [Flags]
    public enum DeviceObjectTypeFlags { Axis = 3, Button = 12 }

    public enum DeviceDataFormat { Keyboard, Mouse, Joystick }

    public class InputException : Exception
    {
        public InputException(string message) : base(message) { }
    }

    public class NotAcquiredException : InputException
    {
        public NotAcquiredException() : base("The device is not acquired.") { }
    }

    public class InputLostException : InputException
    {
        public InputLostException() : base("The device is lost.") { }
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; internal set; }
    }

    public class DeviceObjectInstance
    {
        public int ObjectId { get; internal set; }
    }

    public static class Manager
    {
        internal static readonly Guid JoystickGuid = new Guid("6f1d2b60-d5a0-11cf-bfc7-444553540000");

        public static IEnumerable<DeviceInstance> GetDevices(DeviceClass deviceClass, EnumDevicesFlags flags)
        {
            var list = new List<DeviceInstance>();
            if (deviceClass == DeviceClass.GameControl && JoystickFile.Attached)
                list.Add(new DeviceInstance { InstanceGuid = JoystickGuid });
            return list;
        }
    }

    public class JoystickState
    {
        private byte[] buttons = new byte[0];

        public JoystickState()
        {
        }

        internal JoystickState(int[] values)
        {
            buttons = new byte[values.Length - 3];
            for (int i = 0; i < buttons.Length; i++)
                buttons[i] = (byte)(values[i + 3] != 0 ? 0x80 : 0);
        }

        public byte[] GetButtons()
        {
            return (byte[])buttons.Clone();
        }
    }

    public class Device
    {
        private bool acquired;

        public Device(Guid instance)
        {
        }

        public void SetDataFormat(DeviceDataFormat format)
        {
        }

        public void SetCooperativeLevel(Control parent, CooperativeLevelFlags flags)
        {
        }

        /// <summary>Two axes and the buttons of the file, numbered as DirectInput numbers them.</summary>
        public IEnumerable<DeviceObjectInstance> Objects
        {
            get
            {
                return new[] { new DeviceObjectInstance { ObjectId = 0x102 }, new DeviceObjectInstance { ObjectId = 0x202 } };
            }
        }

        public void Acquire()
        {
            if (!JoystickFile.Attached)
                throw new InputLostException();
            acquired = true;
        }

        public void Poll()
        {
            if (!acquired)
                throw new NotAcquiredException();
            if (!JoystickFile.Attached)
            {
                acquired = false;
                throw new InputLostException();
            }
        }

        public JoystickState CurrentJoystickState
        {
            get
            {
                if (!acquired)
                    throw new NotAcquiredException();
                try
                {
                    return new JoystickState(JoystickFile.Read());
                }
                catch (Exception)
                {
                    acquired = false;
                    throw new InputLostException();
                }
            }
        }
    }
}
