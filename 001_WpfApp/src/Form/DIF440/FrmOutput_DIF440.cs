/*
 * Output page for a DIF440 device, the counterpart of the input page, hosting four DIF440_Channel
 * tiles. On Loaded it maps the keys Out0 to Out3 to those tiles and subscribes to signal-presence
 * reads. A device change calls SetChannel with type "Out", so each tile takes its label from
 * OutputNames and its mute state from GainList. Presence events and SetOffLine repaint the tiles
 * through SetSignal, and keys without a tile, such as inputs, are skipped.
 */
using System;
using System.Collections.Generic;
using DevOperate;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace WpfApp.Form.DIF440
{
    public partial class FrmOutput_DIF440 : FrmBase
    {
        Control.DIF440_Channel _chan0;
        public Control.DIF440_Channel chan0
        {
            // Resolved from the applied template on first access and then cached; a failed lookup
            // is retried on the next access.
            get { return _chan0 ?? (_chan0 = this.Template.FindName("chan0", this) as Control.DIF440_Channel); }
        }

        Control.DIF440_Channel _chan1;
        public Control.DIF440_Channel chan1
        {
            get { return _chan1 ?? (_chan1 = this.Template.FindName("chan1", this) as Control.DIF440_Channel); }
        }

        Control.DIF440_Channel _chan2;
        public Control.DIF440_Channel chan2
        {
            get { return _chan2 ?? (_chan2 = this.Template.FindName("chan2", this) as Control.DIF440_Channel); }
        }

        Control.DIF440_Channel _chan3;
        public Control.DIF440_Channel chan3
        {
            get { return _chan3 ?? (_chan3 = this.Template.FindName("chan3", this) as Control.DIF440_Channel); }
        }

        Dictionary<string, Control.DIF440_Channel> chanelMap = new Dictionary<string, Control.DIF440_Channel>();

        public FrmOutput_DIF440()
        {
            this.InitializeComponent();

            this.Loaded += FrmOutput_DIF440_Loaded;
        }

        void FrmOutput_DIF440_Loaded(object sender, RoutedEventArgs e)
        {
            this.ApplyTemplate();

            chanelMap["Out0"] = this.chan0;
            chanelMap["Out1"] = this.chan1;
            chanelMap["Out2"] = this.chan2;
            chanelMap["Out3"] = this.chan3;

            DataReceive.ReadSignalPresenceEvent += DataReceive_ReadSignalPresenceEvent;
        }

        void DataReceive_ReadSignalPresenceEvent(string key)
        {
            DataRow dr = CSysMess.CurDevRow;
            DevMess mess = CSysMess.CurMess;

            if (dr == null || mess == null) return;

            // The loop runs on the event's thread and marshals each entry separately; chan is
            // declared inside the loop, so each queued action sees its own key.
            foreach (KeyValuePair<string, ProSignal_Presence> item in mess.SignalPresence)
            {
                string chan = item.Key;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (chanelMap.ContainsKey(chan))
                        chanelMap[chan].SetSignal();
                }));
            }
        }

        protected override void OnDeviceChanged(string guid, DataRow dr, DevMess mess)
        {
            base.OnDeviceChanged(guid, dr, mess);

            if (CSysMess.CurInterface != DevInterface.DIF440) return;

            if (dr == null || mess == null) return;

            // These calls must follow the null checks, because SetChannel reads OutputNames and
            // GainList of the current message and throws if a key is absent.
            this.chan0.SetChannel("Out0", "Out");
            this.chan1.SetChannel("Out1", "Out");
            this.chan2.SetChannel("Out2", "Out");
            this.chan3.SetChannel("Out3", "Out");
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
                        // Setting Presence to 0 makes SetSignal paint the tile with its fixed dark
                        // fill instead of bruOnline.
                        item.Value.Signal.Presence = 0;
                        chanelMap[chan].SetSignal();
                    }
                }
            }));
        }
    }
}
