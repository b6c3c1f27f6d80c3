/*
 * Defines a channel base whose virtual members all return inert defaults, plus a manager that
 * keeps channels in an untyped list without duplicates. InitInstance binds a channel to a manager
 * by storing the reference and reporting success. The Channels property returns the manager's own
 * list, so callers see and can change the live collection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GarraLio;
using SCADATools;

namespace nsMisanex485
{
  /// <summary>
  /// The base class does nothing. DoReceive is empty, IsConfigured is false, there is no button,
  /// and the device number is -1.
  /// </summary>
  public abstract class Channel
  {
    public virtual void DoReceive() { }

    public virtual ulong Idle(Object o) { return 0; }

    private ChannelManager _ref2ChannelManager = null;
        public Channel()
        {
        }
        public virtual DockedControlButton GetAdjustmentButton()
        {
          return null;
        }
        public virtual int GetDeviceNumber() { return -1; }
        public virtual bool IsConfigured() { return false; }
        public virtual bool InitInstance(ChannelManager ref2CM)
        {
            _ref2ChannelManager = ref2CM;
            return true;
        }
        public virtual bool ExitInstance()
        {
            return true;
        }
    }
    public class ChannelManager
    {
        /// <summary>
        /// Insertion order is kept, and callers iterating Channels rely on it.
        /// </summary>
        private ArrayList _ChannelsList = new ArrayList();

        public ArrayList Channels
        {
          get { return _ChannelsList; }
        }

        public ChannelManager()
        {
        }
        public void AddChannel(Channel ch)
        {
            // Contains compares with Equals, so adding the same channel twice leaves a single
            // entry.
            if (!_ChannelsList.Contains(ch))
                _ChannelsList.Add(ch);
        }

        public void RemoveChannel(Channel ch)
        {
            if (_ChannelsList.Contains(ch))
                _ChannelsList.Remove(ch);
        }

    }
}
