/*
 * Subclasses of MainMenu and MenuItem that each carry an arbitrary Object tag. CMenu.AddItem
 * refuses an item whose tag equals the tag of an existing top-level item.
 */
using System;
using System.Windows.Forms;

namespace DalreVia
{
    public class CMenu : MainMenu
    {
        public CMenu() : base() { }
        /// <summary>
        /// The name argument is not used.
        /// </summary>
        public CMenu(string name) : base() { }

        public bool AddItem(CMenuItem menuitem)
        {
            if (menuitem == null)
                return false;

          //Найти объект меню в данном меню
          //-----------------------------------
            for (int i = 0; i < MenuItems.Count; i++)
            {
                // Requires every top-level item to be a CMenuItem, or the cast throws.
                CMenuItem citem = (CMenuItem)MenuItems[i];
                // Tags are compared by reference, and two null tags count as equal, so only one
                // untagged item can be added.
                if (citem.Object == menuitem.Object)
                    return false;
            }//for


            MenuItems.Add(menuitem);
            return true;
        }//AddItem(CMenuItem menuitem)


        //Установка текста
        //--------------------------- 
        public bool AddItem(CMenuItem menuitem, string name)
        {
            if (menuitem == null)
                return false;

            //Найти объект меню в данном меню
            //-----------------------------------
            for (int i = 0; i < MenuItems.Count; i++)
            {
                CMenuItem citem = (CMenuItem)MenuItems[i];
                if (citem.Object == menuitem.Object)
                    return false;
            }//for


            // The text is set only after the duplicate check, so a rejected item keeps its old
            // text.
            menuitem.Text = name;

            MenuItems.Add(menuitem);
            return true;
        }//AddItem(CMenuItem menuitem, string name)

        private Object m_object;  
        public Object Object
        {
            set
            {
                m_object = value;
            }
            get
            {
                return m_object;
            }
        }
    }//class CMenu



    public class CMenuItem : MenuItem
    {
        public CMenuItem(string name) : base() 
        {
            Text = name;
         
        }


        public CMenuItem() : base() 
        { }

        private Object m_object;
        public Object Object
        {
            set
            {
                m_object = value;
            }
            get
            {
                return m_object;
            }
        }
    }//class CMenuItem

}
