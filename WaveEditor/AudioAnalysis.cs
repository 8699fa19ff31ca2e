/*
 * Holds the analysis results for one audio file and stores them in a binary file with the ".sfr"
 * extension next to that audio file. The stored results are Gpk bytes, class names, rows of
 * per-class values, silence flags, energy percentages and the classifier type. Create either loads
 * that file or runs an AudioLabeller over the audio and then writes the file. After loading, it
 * takes SampleRate and StatWinSizeInSec from a labeller for the stored classifier type, because
 * those two values are not saved. ReadFromFile and WriteToFile must keep exactly the same field
 * order and types.
 */
namespace WaveEditor
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class AudioAnalysis
    {
        /// <summary>
        /// Raw Gpk bytes. Their count is written as a length prefix ahead of GpkSizeInSamples.
        /// </summary>
        public List<byte> Gpk;
        public int GpkSizeInSamples { get; set; }

        public int SampleRate { get; set; }
        public float StatStepInSec { get; set; }
        public float StatWinSizeInSec { get; set; }

        public float ClassSizeInGpkUnits { get; set; }
        public float ClassStepInGpkUnits { get; set; }
        public float FeatureStepInSec { get; set; }

        /// <summary>
        /// Each row holds one value per entry of ClassNames. The reader relies on this, because
        /// rows are stored with no length of their own.
        /// </summary>
        public List<float[]> Classes;
        public List<string> ClassNames;
        /// <summary>
        /// Stored as one byte per entry, so after a save and reload every value is 0 or 1.
        /// </summary>
        public List<float> Silence;
        public List<float> EnergyPerc;
        public ClassifierTypeEnum ClassifierType { get; private set; }

        /// <summary>
        /// Private, so instances come only from Create.
        /// </summary>
        private AudioAnalysis()
        {
        }

        public void ReadFromFile(string fileName)
        {
            using (BinaryReader br = new BinaryReader(File.OpenRead(fileName)))
            {
                int length = br.ReadInt32();
                GpkSizeInSamples = br.ReadInt32();
                Gpk = br.ReadBytes(length).ToList();
                length = br.ReadInt32();
                ClassNames = new List<string>(length);
                for (int i = 0; i < length; i++)
                {
                    ClassNames.Add(br.ReadString());
                }
                length = br.ReadInt32();
                // Class size and step sit between the row count and the rows themselves.
                ClassSizeInGpkUnits = br.ReadSingle();
                ClassStepInGpkUnits = br.ReadSingle();

                Classes = new List<float[]>(length);
                for (int i = 0; i < length; i++)
                {
                    // The row width comes from ClassNames.Count, so the names must already have
                    // been read.
                    float[] buff = new float[ClassNames.Count];
                    for (int j = 0; j < ClassNames.Count; j++)
                    {
                        buff[j] = br.ReadSingle();
                    }
                    Classes.Add(buff);
                }
                StatStepInSec = br.ReadSingle();
                FeatureStepInSec = br.ReadSingle();
                
                length = br.ReadInt32();
                // Each stored byte flag is widened to a float.
                Silence = br.ReadBytes(length).Select(x => (float)x).ToList();
                length = br.ReadInt32();
                EnergyPerc = new List<float>(length);
                for (int i = 0; i < length; i++)
                {
                    EnergyPerc.Add(br.ReadSingle());
                }
                // The classifier type is the last field. A file that ends before it throws
                // EndOfStreamException, and the type is then inferred from the class count. Counts
                // other than 5, 4 or 2 leave the enum at its default value.
                try
                {
                    ClassifierType = (ClassifierTypeEnum)br.ReadInt32();
                }
                catch (EndOfStreamException)
                {
                    // older files: derive the classifier from the number of classes
                    if (ClassNames.Count == 5)
                    {
                        ClassifierType = ClassifierTypeEnum.FiveClassLogistic;
                    }
                    else if (ClassNames.Count == 4)
                    {
                        ClassifierType = ClassifierTypeEnum.FourClassLogistic;
                    }
                    else if (ClassNames.Count == 2)
                    {
                        ClassifierType = ClassifierTypeEnum.TwoClassLogistic;
                    }
                }

                br.Close();
            }
        }

        public void WriteToFile(string fileName)
        {
            using (BinaryWriter bw = new BinaryWriter(File.Create(fileName)))
            {
                // This order mirrors ReadFromFile field for field; a change here needs the same
                // change there.
                bw.Write(Gpk.Count);
                bw.Write(GpkSizeInSamples);
                // Writing a byte array adds no length, which is why the count is written first.
                bw.Write(Gpk.ToArray());

                bw.Write(ClassNames.Count);
                // BinaryWriter writes each string with a length prefix, which matches ReadString.
                ClassNames.ForEach(x => bw.Write(x));
                bw.Write(Classes.Count);
                bw.Write(ClassSizeInGpkUnits);
                bw.Write(ClassStepInGpkUnits);
                // Rows are written flat with no per-row count. Every row must therefore have
                // exactly ClassNames.Count values, or the reader falls out of step.
                Classes.ForEach(x => x.ToList().ForEach(y => bw.Write(y)));
                bw.Write(StatStepInSec);
                bw.Write(FeatureStepInSec);

                bw.Write(Silence.Count);
                // Values above 0.5 become 1 and all others become 0; for example, 0.7 is stored as
                // 1 and 0.5 as 0.
                bw.Write(Silence.Select(x => (x > 0.5)? (byte)1 : (byte)0).ToArray());

                bw.Write(EnergyPerc.Count);
                EnergyPerc.ForEach(x => bw.Write(x));

                bw.Write((int)ClassifierType);

                bw.Close();
            }
        }

        internal static AudioAnalysis Create(string fileName, ClassifierTypeEnum ct, bool bIgnoreLoad = false)
        {
            // Throws when the audio file is missing, even if its result file exists.
            if (!File.Exists(fileName)) throw new FileNotFoundException(fileName);

            AudioAnalysis res = new AudioAnalysis();
            
            // For example, "song.wav" maps to "song.sfr" in the same folder.
            string resFileName = Path.ChangeExtension(fileName, ".sfr");
            // Setting bIgnoreLoad forces reprocessing and overwrites any existing result file.
            if (File.Exists(resFileName) && !bIgnoreLoad)
            {
                res.ReadFromFile(resFileName);

                // When loading, the argument ct is not used; the classifier type stored in the
                // file picks the labeller.
                AudioLabeller x = AudioLabeller.Create(res.ClassifierType);
                res.SampleRate = x.SampleRate;
                res.StatWinSizeInSec = x.StatWinSizeInSec;
            }
            else
            {
                // The labeller reads the audio and fills res. The result is then written, so the
                // next Create call can load it instead.
                AudioLabeller x = AudioLabeller.Create(ct);
                x.ReadAndProcessAudio(fileName, res);
                res.ClassifierType = ct;
                res.StatWinSizeInSec = x.StatWinSizeInSec;
                res.WriteToFile(resFileName);
            }
            return res;
        }
    }
}
