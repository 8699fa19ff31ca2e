using System.Linq;
using System.Windows.Forms;
using WaveEditor;

namespace SeFiRe
{
    /// <summary>
    /// Lists the texts of SeFiRe.classifiers in the dictionary's order; list index i stands for
    /// the i-th key.
    /// </summary>
    public partial class SelectClassifier : Form
    {
        public SelectClassifier(ClassifierTypeEnum current)
        {
            InitializeComponent();
            lstClassifiers.Items.AddRange(SeFiRe.classifiers.Values.ToArray<object>());
            lstClassifiers.SelectedIndex = SeFiRe.classifiers.Keys.ToList().IndexOf(current);
        }

        /// <summary>
        /// The classifier selected in the list.
        /// </summary>
        public ClassifierTypeEnum ClassifierType => SeFiRe.classifiers.Keys.ElementAt(lstClassifiers.SelectedIndex);
    }
}
