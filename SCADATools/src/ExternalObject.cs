/*
 * Defines two abstract base classes where most members are virtual with a do-nothing default, so a
 * derived type overrides only what it supports. ExternalObject carries a Path string and an
 * arbitrary Tag object. Its hooks InitInstance, PostInitialize and Update report success by
 * default, and HandleParameters reports not handled. MainDataBase adds data-set, user and message
 * operations whose defaults all signal failure or absence.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
namespace SCADATools
{
	public abstract class ExternalObject
	{
        protected string _Path = "";
        private object _Tag = null;
        public ExternalObject() {}
        public string Path { get { return _Path; } set { _Path = value; } }
		public virtual bool InitInstance () { return true; }
		/// <summary>
		/// Returns false unless overridden, so callers get "not handled" for every parameter.
		/// </summary>
		public virtual bool HandleParameters ( string param, string value1, string value2 ) { return false; }
		public virtual bool PostInitialize() { return true; }
		public virtual void ExitInstance () {}
		public virtual string GetName () { return null; }
		public virtual Guid GetGuid () { return new Guid ();}
		public virtual Image GetImage() { return null; }
		public virtual Control GetAdjustmentControl () { return null; }
		public virtual string GetAdjustmentNodeName () { return ""; }
		public virtual bool Update () { return true; }
        public object Tag { get { return _Tag; } set { _Tag = value; } }
	}


	public abstract class MainDataBase : ExternalObject
	{
		public delegate void UserChangedDelegate ( string name, int Level );
		public virtual DataSet Data_Set {get {return null;}}
		public virtual bool LoadFromBase() { return false;}
		public virtual string GetCurrentUserNick() { return null; }
		public virtual int  GetAccessLevel ( string nick ) { return -1; }
		public virtual void SetCurrentUser ( string nick ) {}
		public virtual CreateUserError CreateNewUser(string name, string password, string nick, int AccessLevel, object Tag ) { return CreateUserError.DATABASE_ERROR; }
		public virtual bool Refresh() { return false; }
		public virtual UserError CheckUser ( string name, string password) { return UserError.UNKNOWN; }
		public virtual void CreateNewMessageRow(string src,int code, string user, DateTime time,object Tag) {}
		
		public virtual DialogResult ShowAuthorizationForm() { return DialogResult.Abort; }
		/// <summary>
		/// The empty add and remove accessors discard every handler, so a subscriber on a type that
		/// does not override this event is never called.
		/// </summary>
		public virtual event UserChangedDelegate UserChanged { add {} remove {} }
	}

 
}
