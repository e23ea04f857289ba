using System;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
    /// <summary>
    /// Globale Konstanten für DeviceSoftMotion
    /// </summary>
    public abstract class DeviceSoftMotionConstants
    {
        
        //
        // Typ-IDs
        //
        /// <summary>
        /// Drive-Typ GENERAL
        /// </summary>
        /// 
        /// <tag>ST_SM_DRIVE_GENERAL</tag>
        public static readonly int SM_DRIVE_GENERAL = 1024;
        /// <summary>
        /// Drive-Typ POSCONTROL
        /// </summary>
        /// 
        /// <tag>ST_SM_DRIVE_POSCONTROL</tag>
        public static readonly int SM_DRIVE_POSCONTROL = 1025;
        /// <summary>
        /// Drive-Typ CAN
        /// </summary>
        /// 
        /// <tag>ST_SM_DRIVE_CAN</tag>
        public static readonly int SM_DRIVE_CAN = 1026;
        /// <summary>
        /// Drive-Typ ETHERCAT
        /// </summary>
        /// 
        /// <tag>ST_SM_DRIVE_ETHERCAT</tag>
        public static readonly int SM_DRIVE_ETHERCAT = 1027;
        /// <summary>
        /// Drive-Typ SERCOSIII
        /// </summary>
        /// 
        /// <tag>ST_SM_DRIVE_SERCOSIII</tag>
        public static readonly int SM_DRIVE_SERCOSIII = 1028;
        /// <summary>
        /// Drive-Typ SPECIFIC
        /// </summary>
        /// 
        /// <tag>ST_SM_DRIVE_SPECIFIC</tag>
        public static readonly int SM_DRIVE_SPECIFIC = 1029;
        /// <summary>
        /// Encoder-Typ
        /// </summary>
        /// 
        /// <tag>ST_SM_ENCODER</tag>
        public static readonly int SM_ENCODER = 1152;
        /// <summary>
        /// Encoder-Typ FIX
        /// </summary>
        /// 
        /// <tag>ST_SM_ENCODER_FIX</tag>
        public static readonly int SM_ENCODER_FIX = 1153;
        /// <summary>
        /// Encoder-Typ CAN
        /// </summary>
        /// 
        /// <tag>ST_SM_ENCODER_CAN</tag>
        public static readonly int SM_ENCODER_CAN = 1154;
        /// <summary>
        /// Encoder-Typ ETHERCAT
        /// </summary>
        /// 
        /// <tag>ST_SM_ENCODER_ETHERCAT</tag>
        public static readonly int SM_ENCODER_ETHERCAT = 1155;
        /// <summary>
        /// Ausgang für Verknüpfung mit Drive
        /// </summary>
        /// 
        /// <tag>ST_SM_DRIVE_LOGIC</tag>
        public static readonly int SM_DRIVE_LOGIC = 1248;
        
        //
        // CANopen-spezifische Definitionen
        //
        /// <summary>
        /// Remote-Geräte-Typ
        /// </summary>
        public static readonly uint CAN_REMOTE_DEVICE = 18;
        /// <summary>
        /// Index des CAN-Parameter-Eintrags
        /// </summary>
        public static readonly string CAN_PARAMETER_ENTRY_INDEX = "Index";
        /// <summary>
        /// Subindex des CAN-Parameter-Eintrags
        /// </summary>
        public static readonly string CAN_PARAMETER_ENTRY_SUBINDEX = "SubIndex";
        /// <summary>
        /// Vor-Mapping-Adresse (entsprechend
        /// ResolveDeviceAddress(module-identifier,channel-identifier))
        /// </summary>
        public static readonly uint CAN_PDORECEIVE_MAPPING_START_ADDRESS = 291504144;
        /// <summary>
        /// Vor-Mapping-Adresse (entsprechend
        /// ResolveDeviceAddress(module-identifier,channel-identifier))
        /// </summary>
        public static readonly uint CAN_PDOTRANSMIT_MAPPING_START_ADDRESS = 295698448;
        /// <summary>
        /// Schrittweite zwischen zwei Mappingaddressen eines Parameters
        /// </summary>
        public static readonly uint CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PARAM = 16;
        /// <summary>
        /// Schrittweite zwischen den Mappingadressen von zwei unterschiedlichen PDOs
        /// </summary>
        public static readonly uint CAN_PDORECEIVE_MAPPING_INCREMENT_PER_PDO = 4096;
        
        //
        // EtherCAT-spezifische Definitionen
        //
        /// <summary>
        /// Slave-Typ
        /// </summary>
        public static readonly uint ETC_SLAVE_TYPE = 65;
        /// <summary>
        /// RxPDO-Einträge
        /// </summary>
        public static readonly uint ETC_RXPDO_ENTRIES = 1879048192;
        /// <summary>
        /// TxPDO-Einträge
        /// </summary>
        public static readonly uint ETC_TXPDO_ENTRIES = 1879375872;
        /// <summary>
        /// RxPDO-InfoEinträge
        /// </summary>
        public static readonly uint ETC_RXPDO_INFOENTRIES = 1880096768;
        /// <summary>
        /// TxPDO-InfoEinträge
        /// </summary>
        public static readonly uint ETC_TXPDO_INFOENTRIES = 1880424448;
        /// <summary>
        /// Schrittweite zwischen Input-PDO-Adressen
        /// </summary>
        public static readonly uint ETX_RXPDO_INCREMENT = 256;
        /// <summary>
        /// Anzahl der Ausgänge
        /// </summary>
        public static readonly uint ETC_MAPNUMBEROFOUTPUTS = 16777216;
        /// <summary>
        /// Byteanzahl der Ausgänge
        /// </summary>
        public static readonly uint ETC_OUT = 16777217;
        /// <summary>
        /// Anzahl der Eingänge
        /// </summary>
        public static readonly uint ETC_MAPNUMBEROFINPUTS = 33554432;
        /// <summary>
        /// Byteanzahl der Eingänge
        /// </summary>
        public static readonly uint ETC_INP = 33554433;
        /// <summary>
        /// Anzahl der Einträge im PDO-Entry
        /// </summary>
        public static readonly string ETC_PARAMETER_PDO_NUMBEROFENTRIES = "NumberofEntries";
        /// <summary>
        /// SyncManager des PDO-Entries
        /// </summary>
        public static readonly string ETC_PARAMETER_PDO_SM = "Sm";
        /// <summary>
        /// Index des EtherCAT-Parameter-Eintrags
        /// </summary>
        public static readonly string ETC_PARAMETER_ENTRY_INDEX = "Index";
        /// <summary>
        /// Subindex des EtherCAT-Parameter-Eintrags
        /// </summary>
        public static readonly string ETC_PARAMETER_ENTRY_SUBINDEX = "SubIndex";
        /// <summary>
        /// Bitlänge des Parameters
        /// </summary>
        public static readonly string ETC_PARAMETER_ENTRY_SIZE = "Size";
    }
    
    /// <summary>
    /// SoftMotionDrive-Parameter
    /// </summary>
    public abstract class DeviceParameter
    {
        
        /// <summary>
        /// Berechnet den größten gemeinsamen Teiler der Beträge von u und v
        /// (euklidischer Algorithmus).
        /// </summary>
        private static long GreatestCommonDivisor(long u, long v)
        {
            long temp = 0;
            // Taking absolute values first keeps the remainders non-negative, because C# % takes
            // the sign of the dividend. Without this a negative u would end the loop at once and
            // the result could come out negative. Math.Abs throws an OverflowException for
            // long.MinValue, since that value has no positive counterpart in a long.
            u = Math.Abs(u);
            v = Math.Abs(v);
            // Euclid's algorithm replaces the pair (u, v) with (v mod u, u) until u reaches zero.
            // v then holds the divisor. Example: (12, 18) becomes (6, 12), then (0, 6), which
            // gives 6. If u is larger than v, the first pass only swaps them: (18, 12) becomes
            // (12, 18). The loop always ends, because u gets strictly smaller on every pass after
            // the first.
            while (u > 0)
            {
                temp = u;
                u = v % u;
                v = temp;
            }
            // If u is zero at the start, the loop never runs and |v| is returned unchanged. If
            // both are zero, the result is zero. Callers must handle that zero before they divide
            // by the result.
            return v;
        }
        
        /// <summary>
        /// Kürzt den Bruch lInU/lInV mit dem ggT.
        /// Sind Zähler und Nenner beide negativ, wird das Vorzeichen entfernt.
        /// </summary>
        public static void MakeProperFraction(long lInU, long lInV, out long lOutU, out long lOutV)
        {
            // ggT is never negative here and is zero only when both inputs are zero. One zero
            // input gives the absolute value of the other: 0/5 becomes 0/1 and 7/0 becomes 1/0.
            // The denominator is not checked for zero, so a zero denominator goes through as a
            // result. An input of long.MinValue throws an OverflowException inside
            // GreatestCommonDivisor, because Math.Abs has no positive long to return for it.
            long ggT = GreatestCommonDivisor(lInU, lInV);
            // Vorzeichen
            if ((lInU < 0 && lInV < 0))
                ggT *= -1;
            // Both inputs zero give ggT zero. Dividing by it would throw a DivideByZeroException,
            // so 0/0 is passed through unchanged.
            if (ggT != 0)
            {
                // Both inputs are exact multiples of ggT, so the integer division leaves no
                // remainder. With a negative ggT, two negative inputs come out positive: -12/-18
                // with ggT -6 gives 2/3. With one negative input ggT stays positive, so the minus
                // sign stays where it was: 12/-18 gives 2/-3 and -12/18 gives -2/3. The sign is
                // not moved to the numerator.
                lOutU = lInU / ggT;
                lOutV = lInV / ggT;
            }
            else
            {
                // Only reached for 0/0. Both outputs are assigned on every path, as the out
                // parameters require.
                lOutU = lInU;
                lOutV = lInV;
            }
        }
        
        /// <summary>
        /// ID für ST_DRIVEID
        /// </summary>
        /// 
        /// <tag>ST_DRIVEID</tag>
        public static readonly uint DRIVEID = 1021;
        /// <summary>
        /// ID für ST_VIRTUAL
        /// </summary>
        /// 
        /// <tag>ST_VIRTUAL</tag>
        public static readonly uint VIRTUAL = 1040;
        /// <summary>
        /// ID für ST_RATIOTECHUNITSDENOM
        /// </summary>
        /// 
        /// <tag>ST_RATIOTECHUNITSDENOM</tag>
        public static readonly uint RATIOTECHUNITSDENOM = 1051;
        /// <summary>
        /// ID für ST_RATIOTECHUNITSNUM
        /// </summary>
        /// 
        /// <tag>ST_RATIOTECHUNITSNUM</tag>
        public static readonly uint RATIOTECHUNITSNUM = 1052;
        /// <summary>
        /// ID für ST_MOVEMENTTYPE
        /// </summary>
        /// 
        /// <tag>ST_MOVEMENTTYPE</tag>
        public static readonly uint MOVEMENTTYPE = 1060;
        /// <summary>
        /// ID für ST_POSITIONPERIOD
        /// </summary>
        /// 
        /// <tag>ST_POSITIONPERIOD</tag>
        public static readonly uint POSITIONPERIOD = 1061;
        /// <summary>
        /// ID für ST_RAMPTYPE
        /// </summary>
        /// 
        /// <tag>ST_RAMPTYPE</tag>
        public static readonly uint RAMPTYPE = 1062;
        /// <summary>
        /// ID für ST_RAMPJERK
        /// </summary>
        /// 
        /// <tag>ST_RAMPJERK</tag>
        public static readonly uint RAMPJERK = 1144;
        /// <summary>
        /// ID für ST_SWLIMITPOSITIVE
        /// </summary>
        /// 
        /// <tag>ST_SWLIMITPOSITIVE</tag>
        public static readonly uint SWLIMITPOSITIVE = 1200;
        /// <summary>
        /// ID für ST_SWLIMITNEGATIVE
        /// </summary>
        /// 
        /// <tag>ST_SWLIMITNEGATIVE</tag>
        public static readonly uint SWLIMITNEGATIVE = 1201;
        /// <summary>
        /// ID für ST_SWLIMITENABLE
        /// </summary>
        /// 
        /// <tag>ST_SWLIMITENABLE</tag>
        public static readonly uint SWLIMITENABLE = 1205;
        /// <summary>
        /// ID für ST_SWMAXVELOCITY
        /// </summary>
        /// 
        /// <tag>ST_SWMAXVELOCITY</tag>
        public static readonly uint SWMAXVELOCITY = 1113;
        /// <summary>
        /// ID für ST_SWMAXACCELERATION
        /// </summary>
        /// 
        /// <tag>ST_SWMAXACCELERATION</tag>
        public static readonly uint SWMAXACCELERATION = 1123;
        /// <summary>
        /// ID für ST_SWMAXDECELERATION
        /// </summary>
        /// 
        /// <tag>ST_SWMAXDECELERATION</tag>
        public static readonly uint SWMAXDECELERATION = 1133;
        /// <summary>
        /// ID für ST_ENABLECHECKPOSITIONLAG
        /// </summary>
        /// 
        /// <tag>ST_ENABLECHECKPOSITIONLAG</tag>
        public static readonly uint ECHECKPOSITIONLAG = 1207;
        /// <summary>
        /// ID für ST_MAXPOSITIONLAG
        /// </summary>
        /// 
        /// <tag>ST_MAXPOSITIONLAG</tag>
        public static readonly uint MAXPOSITIONLAG = 1208;
        /// <summary>
        /// ID für ST_MASTERVARIABLE
        /// </summary>
        /// 
        /// <tag>ST_MASTERVARIABLE</tag>
        public static readonly uint MASTERVALUEREFERENCE = 2010;
        /// <summary>
        /// ID für ST_FILTERDEPTHPOS
        /// </summary>
        /// 
        /// <tag>ST_FILTERDEPTHPOS</tag>
        public static readonly uint FILTERDEPTHPOS = 2020;
        /// <summary>
        /// ID für ST_FILTERDEPTHVEL
        /// </summary>
        /// 
        /// <tag>ST_FILTERDEPTHVEL</tag>
        public static readonly uint FILTERDEPTHVEL = 2021;
        /// <summary>
        /// ID für ST_TIMESHIFT
        /// </summary>
        /// 
        /// <tag>ST_TIMESHIFT</tag>
        public static readonly uint TIMESHIFT = 2022;
        /// <summary>
        /// ID für ST_SCALINGINCREMENTS
        /// </summary>
        /// 
        /// <tag>ST_SCALINGINCREMENTS</tag>
        public static readonly uint SCALINGINCS = 5000;
        /// <summary>
        /// ID für ST_SCALINGMOTORTURNS1
        /// </summary>
        /// 
        /// <tag>ST_SCALINGMOTORTURNS1</tag>
        public static readonly uint SCALINGMOTORTURNS1 = 5001;
        /// <summary>
        /// ID für ST_SCALINGMOTORTURNS2
        /// </summary>
        /// 
        /// <tag>ST_SCALINGMOTORTURNS2</tag>
        public static readonly uint SCALINGMOTORTURNS2 = 5002;
        /// <summary>
        /// ID für ST_SCALINGGEAROUTPUT1
        /// </summary>
        /// 
        /// <tag>ST_SCALINGGEAROUTPUT1</tag>
        public static readonly uint SCALINGGEAROUTPUT1 = 5003;
        /// <summary>
        /// Definition des Namens für den zweiten Parameter des SCALINGGEARRATIO
        /// </summary>
        /// 
        /// <tag>ST_SCALINGGEAROUTPUT2</tag>
        public static readonly uint SCALINGGEAROUTPUT2 = 5004;
        /// <summary>
        /// Definition des Namens für den Parameter ScalingUnits
        /// </summary>
        /// 
        /// <tag>SCALINGUNITS</tag>
        public static readonly uint SCALINGUNITS = 5005;
        /// <summary>
        /// Definition des Namens für den Parameter directionInverted
        /// </summary>
        /// 
        /// <tag>INVERTDIRECTION</tag>
        public static readonly uint INVERTDIRECTION = 5006;
        /// <summary>
        /// ID für ST_SCALINGENCODERTURNS1
        /// </summary>
        /// 
        /// <tag>ST_SCALINGENCODERTURNS1</tag>
        public static readonly uint SCALINGENCODERTURNS1 = 5001;
        /// <summary>
        /// ID für ST_SCALINGENCODERTURNS2
        /// </summary>
        /// 
        /// <tag>ST_SCALINGENCODERTURNS2</tag>
        public static readonly uint SCALINGENCODERTURNS2 = 5002;
        /// <summary>
        /// ID für ST_NUMBEROFOUTPUTSTANDARDMAPPINGS
        /// </summary>
        /// 
        /// <tag>ST_NUMBEROFOUTPUTSTANDARDMAPPINGS</tag>
        public static readonly uint NUMBEROFOUTPUTSTANDARDMAPPINGS = 8000;
        /// <summary>
        /// ID für ST_NUMBEROFINPUTSTANDARDMAPPINGS
        /// </summary>
        /// 
        /// <tag>ST_NUMBEROFINPUTSTANDARDMAPPINGS</tag>
        public static readonly uint NUMBEROFINPUTSTANDARDMAPPINGS = 8500;
        /// <summary>
        /// ID für ST_AUTOMATICMAPPING
        /// </summary>
        /// 
        /// <tag>AUTOMATICMAPPING</tag>
        public static readonly uint AUTOMATICMAPPING = 8999;
        /// <summary>
        /// ID für ENCODERBITWIDTH
        /// </summary>
        /// 
        /// <tag>ST_ENCODERBITWIDTH</tag>
        public static readonly uint ENCODERBITWIDTH = 10000;
        /// <summary>
        /// ID für MAXIMUM_OUTPUTVELOCITY_INT
        /// </summary>
        /// 
        /// <tag>ST_MAXIMUM_OUTPUTVELOCITY_INT</tag>
        public static readonly uint MAXIMUMOUTPUTVELOCITYINT = 10100;
        /// <summary>
        /// ID für MAXIMUM_OUTPUTVELOCITY_TU
        /// </summary>
        /// 
        /// <tag>ST_MAXIMUM_OUTPUTVELOCITY_TU</tag>
        public static readonly uint MAXIMUMOUTPUTVELOCITYTU = 10101;
        /// <summary>
        /// ID für ST_MINIMUM_OUTPUTVELOCITY_INT
        /// </summary>
        /// 
        /// <tag>ST_MINIMUM_OUTPUTVELOCITY_INT</tag>
        public static readonly uint MINIMUMOUTPUTVELOCITYINT = 10102;
        /// <summary>
        /// ID für ST_MINIMUM_OUTPUTVELOCITY_TU
        /// </summary>
        /// 
        /// <tag>ST_MINIMUM_OUTPUTVELOCITY_TU</tag>
        public static readonly uint MINIMUMOUTPUTVELOCITYTU = 10103;
        /// <summary>
        /// ID für ZEROVELOCITY_INT
        /// </summary>
        /// 
        /// <tag>ST_ZEROVELOCITY_INT</tag>
        public static readonly uint ZEROVELOCITYINT = 10104;
        /// <summary>
        /// ID für PARAMETER_DIRECTIONOFROTATION
        /// </summary>
        /// 
        /// <tag>ST_DIRECTION_INVERTED</tag>
        public static readonly uint DIRECTIONINVERTED = 10105;
        /// <summary>
        /// ID für ST_KP
        /// </summary>
        /// 
        /// <tag>ST_KP</tag>
        public static readonly uint KP = 10200;
        /// <summary>
        /// ID für ST_PARTVELOCITYCONTROL
        /// </summary>
        /// 
        /// <tag>ST_PARTVELOCITYCONTROL</tag>
        public static readonly uint PARTVELOCITYCONTROL = 10201;
        /// <summary>
        /// ID für ST_MAXFOLLOWINGERROR
        /// </summary>
        /// 
        /// <tag>ST_MAXFOLLOWINGERROR</tag>
        public static readonly uint MAXFOLLOWINGERROR = 10202;
        /// <summary>
        /// ID für ST_ENABLEFOLLOWINGERRORCHECK
        /// </summary>
        /// 
        /// <tag>ST_ENABLEFOLLOWINGERRORCHECK</tag>
        public static readonly uint ENABLEFOLLOWINGERRORCHECK = 10203;
        /// <summary>
        /// ID für ST_PARTVELOCITYPILOTCONTROL
        /// </summary>
        /// 
        /// <tag>ST_PARTVELOCITYPILOTCONTROL</tag>
        public static readonly uint PARTVELOCITYPILOTCONTROL = 10204;
        /// <summary>
        /// ID für ST_DEADTIME
        /// </summary>
        /// 
        /// <tag>ST_DEADTIME</tag>
        public static readonly uint DEADTIME = 10205;
    }
}
