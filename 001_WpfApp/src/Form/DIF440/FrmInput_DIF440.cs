/*
 * Input page for a DIF440 device that hosts four input controls from its template and keeps them
 * in step with the current device. On Loaded it applies the template, maps the keys In0 to In3 to
 * those controls and subscribes to signal-presence reads. A device change binds each control to
 * its input, and SetOffLine clears presence for the mapped inputs. Keys not in the map, such as
 * outputs, are ignored.
 */
using AppControl;
using DevOperate;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;

namespace WpfApp.Form.DIF440
{
    public partial class FrmInput_DIF440 : FrmBase
    {
        Control.DIF440_Input _chan0;
        public Control.DIF440_Input chan0
        {
            // Looks the control up in the applied template on first use and caches it; a null
            // result is not stored, so the next access looks again.
            get { return _chan0 ?? (_chan0 = this.Template.FindName("chan0", this) as Control.DIF440_Input); }
        }

        Control.DIF440_Input _chan1;
        public Control.DIF440_Input chan1
        {
            get { return _chan1 ?? (_chan1 = this.Template.FindName("chan1", this) as Control.DIF440_Input); }
        }

        Control.DIF440_Input _chan2;
        public Control.DIF440_Input chan2
        {
            get { return _chan2 ?? (_chan2 = this.Template.FindName("chan2", this) as Control.DIF440_Input); }
        }

        Control.DIF440_Input _chan3;
        public Control.DIF440_Input chan3
        {
            get { return _chan3 ?? (_chan3 = this.Template.FindName("chan3", this) as Control.DIF440_Input); }
        }

        Dictionary<string, Control.DIF440_Input> chanelMap = new Dictionary<string, Control.DIF440_Input>();

        public FrmInput_DIF440()
        {
            this.InitializeComponent();

            this.Loaded += FrmInput_DIF440_Loaded;
        }

        void FrmInput_DIF440_Loaded(object sender, RoutedEventArgs e)
        {
            this.ApplyTemplate();

            // The map is filled before subscribing, so the first presence event already finds its
            // controls.
            chanelMap["In0"] = this.chan0;
            chanelMap["In1"] = this.chan1;
            chanelMap["In2"] = this.chan2;
            chanelMap["In3"] = this.chan3;

            DataReceive.ReadSignalPresenceEvent += DataReceive_ReadSignalPresenceEvent;
        }

        void DataReceive_ReadSignalPresenceEvent(string key)
        {
            // The row and message are read on the event's thread, while the loop and the control
            // updates run inside Dispatcher.Invoke on the UI thread.
            DataRow dr = CSysMess.CurDevRow;
            DevMess mess = CSysMess.CurMess;

            if (dr == null || mess == null) return;

            this.Dispatcher.Invoke(new Action(() =>
            {
                foreach (KeyValuePair<string, ProSignal_Presence> item in mess.SignalPresence)
                {
                    string chan = item.Key;
                    if (chanelMap.ContainsKey(chan))
                        chanelMap[chan].SetSignal();
                }
            }));
        }

        protected override void OnDeviceChanged(string guid, DataRow dr, DevMess mess)
        {
            // The base handler runs first and for any interface, but binding happens only for
            // DIF440 with both row and message present.
            base.OnDeviceChanged(guid, dr, mess);

            if (CSysMess.CurInterface != DevInterface.DIF440) return;

            if (dr == null || mess == null) return;

            this.chan0.SetChannel("In0", "In");
            this.chan1.SetChannel("In1", "In");
            this.chan2.SetChannel("In2", "In");
            this.chan3.SetChannel("In3", "In");


        }

        internal void SetOffLine()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                DataRow dr = CSysMess.CurDevRow;
                DevMess mess = CSysMess.CurMess;

                if (dr == null || mess == null) return;
                foreach (KeyValuePair<string, ProSignal_Presence> item in mess.SignalPresence)
                {
                    string chan = item.Key;
                    if (chanelMap.ContainsKey(chan))
                    {
                        // Presence is reset in the device model itself before repainting, so the
                        // control then reads 0 from SignalPresence.
                        item.Value.Signal.Presence = 0;
                        chanelMap[chan].SetSignal();
                    }
                }
            }));
        }
    }
}
