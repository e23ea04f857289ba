using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.BuildConfiguration.Resources;

namespace Zallanex.Automation.OEM.M258PowerConsumption
{
    public enum MessageType { Message, Warning }

    /// <summary>
    /// One supply of the TM5 bus: what it gives and what the modules it feeds draw, in mW.
    /// </summary>
    public class SupplyConsumption
    {
        public SupplyConsumption(IMetaObject supply, int given)
        {
            ObjectGuid = supply.ObjectGuid;
            Name = supply.Name;
            Supply = given;
        }

        public Guid ObjectGuid { get; private set; }
        public string Name { get; private set; }
        public int Supply { get; private set; }
        public int Consumption { get; internal set; }
    }

    /// <summary>
    /// The supplies of the TM5 bus in bus order.
    /// </summary>
    public class SupplyConsumptions : List<SupplyConsumption>
    {
    }

    /// <summary>
    /// Reads the power figures of the TM5 bus from its modules' parameters.
    /// </summary>
    public class M258PowerConsumptionClass
    {
        /// <summary>
        /// The parameter of a TM5 device that gives the power it supplies to the modules after
        /// it, in mW.
        /// </summary>
        public const long PowerSupplyParameterId = 2001;

        /// <summary>
        /// The parameter of a TM5 module that gives the power it draws, in mW.
        /// </summary>
        public const long PowerConsumptionParameterId = 2002;

        /// <summary>
        /// Walks the TM5 device and the modules below it in bus order. The TM5 device feeds the
        /// modules up to the first module that supplies power of its own, which feeds those after
        /// it, and so on. Without a TM5 device there is nothing to sum.
        /// </summary>
        public SupplyConsumptions ParseDeviceObject(IDeviceObject tm5)
        {
            SupplyConsumptions supplies = new SupplyConsumptions();
            if (tm5 == null)
                return supplies;
            supplies.Add(new SupplyConsumption(tm5.MetaObject, Figure(tm5, PowerSupplyParameterId)));
            supplies[0].Consumption = Figure(tm5, PowerConsumptionParameterId);
            Parse(tm5.MetaObject, supplies);
            return supplies;
        }

        private static void Parse(IMetaObject parent, SupplyConsumptions supplies)
        {
            foreach (Guid guid in parent.SubObjectGuids)
            {
                IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(parent.ProjectHandle, guid);
                IDeviceObject module = meta == null ? null : meta.Object as IDeviceObject;
                if (module == null)
                    continue;
                if (Figure(module, PowerSupplyParameterId) > 0)
                    supplies.Add(new SupplyConsumption(meta, Figure(module, PowerSupplyParameterId)));
                supplies[supplies.Count - 1].Consumption += Figure(module, PowerConsumptionParameterId);
                Parse(meta, supplies);
            }
        }

        private static int Figure(IDeviceObject device, long parameterId)
        {
            IParameter parameter = device.Connectors.Select(c => c.HostParameterSet.GetParameter(parameterId)).FirstOrDefault(p => p != null);
            int value;
            return parameter != null && int.TryParse(parameter.Value, out value) ? value : 0;
        }
    }

    /// <summary>
    /// Weighs what the modules draw against what the supplies give.
    /// </summary>
    public class Analyses
    {
        /// <summary>
        /// The most the whole configuration may draw, in mW: 48 W, as ErrorInConsumption says.
        /// </summary>
        public const int MaxConsumption = 48000;

        private const string SupplyExceeded = "The modules supplied by '{0}' draw {1} W, more than the {2} W it supplies.";

        /// <summary>
        /// A message for each supply whose modules draw more than it gives, and a warning when
        /// everything together draws more than MaxConsumption.
        /// </summary>
        public Messages GetMessages(SupplyConsumptions supplyConsumptions)
        {
            Messages messages = new Messages();
            foreach (SupplyConsumption supply in supplyConsumptions.Where(s => s.Consumption > s.Supply))
            {
                messages.Add(new Message(MessageType.Message, supply.ObjectGuid,
                    string.Format(SupplyExceeded, supply.Name, Watts(supply.Consumption), Watts(supply.Supply))));
            }
            if (supplyConsumptions.Sum(s => s.Consumption) > MaxConsumption)
                messages.Add(new Message(MessageType.Warning, Guid.Empty, M258BuildConfiguration.ErrorInConsumption));
            return messages;
        }

        private static string Watts(int milliwatts)
        {
            return (milliwatts / 1000.0).ToString("0.###", CultureInfo.InvariantCulture);
        }
    }

    public class Message
    {
        private readonly string text;

        public Message(MessageType type, Guid objectGuid, string text)
        {
            Type = type;
            ObjectGuid = objectGuid;
            this.text = text;
        }

        public MessageType Type { get; private set; }

        /// <summary>
        /// The object the message is about; Guid.Empty for the whole configuration.
        /// </summary>
        public Guid ObjectGuid { get; private set; }

        public string GetMessage()
        {
            return text;
        }
    }

    public class Messages : List<Message>
    {
        public IEnumerable<Message> GetMessages(MessageType type)
        {
            return this.Where(m => m.Type == type).ToList();
        }
    }
}
