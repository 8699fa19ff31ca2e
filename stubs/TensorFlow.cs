// Plain stand-in for TensorFlowSharp (namespace TensorFlow), which no registry here serves. It
// holds only the members TensorflowClassifier calls and runs no model: Run answers every input
// item with equal scores for the four classes.
using System;

namespace TensorFlow
{
    public class TFBuffer
    {
        public TFBuffer(byte[] data)
        {
        }
    }

    public class TFOutput
    {
    }

    public class TFOperation
    {
        public TFOutput this[int index] => new TFOutput();
    }

    public class TFGraph : IDisposable
    {
        /// <summary>
        /// Import ignores the buffer, while TensorFlowSharp loads the serialized graph it holds.
        /// </summary>
        public void Import(TFBuffer graphDef)
        {
        }

        public TFOperation this[string name] => new TFOperation();

        public void Dispose()
        {
        }
    }

    public class TFTensor : IDisposable
    {
        private readonly Array m_Value;

        public TFTensor(float[,,,] value)
        {
            m_Value = value;
        }

        internal TFTensor(float[][] value)
        {
            m_Value = value;
        }

        public object GetValue(bool jagged = false) => m_Value;

        public void Dispose()
        {
        }
    }

    public class TFSession : IDisposable
    {
        public TFSession(TFGraph graph)
        {
            Graph = graph;
        }

        public TFGraph Graph { get; }

        public Runner GetRunner() => new Runner();

        public void Dispose()
        {
        }

        public class Runner
        {
            private const int NumClasses = 4;
            private int m_Items;

            /// <summary>
            /// Only the first dimension of the latest input is kept, to size the rows of Run; its
            /// values are dropped, whereas TensorFlowSharp feeds them to the graph.
            /// </summary>
            public Runner AddInput(TFOutput input, TFTensor value)
            {
                m_Items = ((Array)value.GetValue()).GetLength(0);
                return this;
            }

            public Runner Fetch(TFOutput output) => this;

            public TFTensor[] Run()
            {
                var rows = new float[m_Items][];
                for (int i = 0; i < m_Items; i++)
                {
                    rows[i] = new float[NumClasses];
                    for (int j = 0; j < NumClasses; j++)
                    {
                        rows[i][j] = 1f / NumClasses;
                    }
                }
                return new[] { new TFTensor(rows) };
            }
        }
    }
}
