/*
 * Keeps an ordered array of Module_Base pages that fill one panel and shows only the selected
 * page. Add and Remove rebuild the array one slot larger or smaller. They then reassign
 * SelectedIndex, so its clamping and Visible loop run again, and keep the panel's Controls list in
 * step with the array.
 */
using System;
using System.Windows.Forms;

namespace DaqModule
{
    public class Module_Pages : Panel
    {
        /// <summary>
        /// Null while empty rather than a zero-length array; Count, Selected and Clear rely on
        /// this.
        /// </summary>
        private Module_Base[] modules;
        private int           selectedIndex;

        public Module_Pages()
        {
            modules = null;
            selectedIndex = -1;
        }

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            // Clamps into 0..Count-1, then sets Visible on every page so only that one shows. With
            // no pages, -1 becomes 0 and any non-negative value becomes -1.
            set
            {
                int n = Count;

                if (n <= value)
                    selectedIndex = n - 1;
                else
                    if (value < 0)
                       selectedIndex = 0;
                    else
                       selectedIndex = value;

                for (int i = 0; i < n; i++)
                    modules[i].Visible = (i == selectedIndex);
            }
        }

        public int IndexOf(Module_Base module)
        {
            for (int i = 0; i < Count; i++)
                if (modules[i] == module)
                    return i;

            return -1;
        }

        public Module_Base Selected
        {
            get
            {
                return modules == null ? null : modules[selectedIndex];
            }
            set
            {
                // A module not in the array gives -1, which the clamp turns into 0.
                SelectedIndex = IndexOf(value);
            }
        }

        public int Count
        {
            get
            {
                return modules == null ? 0 : modules.Length;
            }
        }

        public Module_Base Module(int i)
        {
            return modules[i];
        }

        public void Add(Module_Base module)
        {
            module.Dock = DockStyle.Fill;
            int     n  = Count;
            Module_Base[] aPage = new Module_Base[n + 1];

            for (int i = 0; i < n; i++)
                aPage[i] = modules[i];

            aPage[n]  = module;
            modules   = aPage;
            // Reruns clamping and visibility: the first page added takes the selection from -1 to
            // 0, and later pages stay hidden.
            SelectedIndex = selectedIndex;
            this.Controls.Add(module);
        }

        public void Remove(int i)
        {
            int n = Count;

            if (i < 0 || n <= i)
                throw new Exception("PageControl.Remove");

            Module_Base module = modules[i];

            Module_Base[] aPage = n == 1 ? null : new Module_Base[n - 1];

            for (int j = 0; j < i; j++)
                aPage[j] = modules[j];

            for (int j = i + 1; j < n; j++)
                aPage[j - 1] = modules[j];

            modules = aPage;
            // Pages after the removed one shift down, so the index follows its page. With page 2
            // selected, removing page 2 selects 1; removing page 0 clamps -1 back to 0.
            SelectedIndex = (selectedIndex < i) ? selectedIndex : selectedIndex - 1;
            this.Controls.Remove(module);
        }

        public void Remove(Module_Base module)
        {
            Remove(IndexOf(module));
        }

        public void Clear()
        {
            while (modules != null)
                Remove(0);
        }

        public void Swap(int i, int j)
        {
            if (i == j)
                return;

            // Only the array order changes; selectedIndex and the Visible flags stay as they are.
            Module_Base module = modules[i];

            modules[i] = modules[j];
            modules[j] = module;
        }
    }
}
