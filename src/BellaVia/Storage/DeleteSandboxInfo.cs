using System;
using System.Linq;

namespace BellaVia.Storage
{
    using Common.Logging;
    /// <summary>
    /// This class implements a DeleteSandboxInfo...
    /// </summary>
    public class DeleteSandboxInfo 
    : IDeleteSandboxInfo
  {
      #region Attributes
      /// <summary>
      /// One-way flag: once set, it is never cleared.
      /// </summary>
      private bool m_ReadOnly;
      private string m_User;
      private string m_Reason;
      private readonly string m_Date;
      #endregion

    /// <summary>
    /// Constructor
    /// </summary>
    public DeleteSandboxInfo(string dateTime)
    {
        m_Date = dateTime; 

    }

    #region Methods inherits from IDeleteSandboxInfo
    
    /// <summary>
    /// Mark the object as read-only
    /// </summary>
    public void MakeReadOnly()
    {
        // A second MakeReadOnly call throws InvalidOperationException.
        CheckReadOnly();
        m_ReadOnly = true;
    }

        /// <summary>
        /// Check whether the object is marked as read-only and throw an exception when it is.
        /// </summary>
    private void CheckReadOnly()
    {
        if (m_ReadOnly)
        {
                throw new System.InvalidOperationException(Properties.Resources.ResPrj_InformationIsReadOnly);
        }
    }

    public string Date
    {
      get { return m_Date; }
    }

    /// <summary>
    /// Reason for deleting the sandbox 
    /// </summary>
    public string Reason
    {
        get { return m_Reason; }
        // The setter does not call CheckReadOnly, so Reason stays assignable after MakeReadOnly;
        // only IsWritable reports the flag.
        set { m_Reason = value; }
    }

    /// <summary>
       /// User that issued the deleteSandbox 
    /// </summary>
    public string User
    {
       get { return m_User; }
       // Like Reason, this setter ignores the read-only flag.
       set { m_User = value; }
    }

    /// <summary>
    /// Can I write to the Information (DeleteInformation is not marked readonly)
    /// </summary>
    public bool IsWritable()
    {
      return !m_ReadOnly;
    }

    #endregion

  }
}
