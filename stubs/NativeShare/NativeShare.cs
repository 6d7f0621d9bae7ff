// Stand-in for the NativeShare plug-in: the system share sheet is the device's, so Share prints
// what the sheet would get.
using UnityEngine;

public class NativeShare
{
    string m_Subject = "";
    string m_Text = "";

    public NativeShare SetSubject(string subject)
    {
        m_Subject = subject;
        return this;
    }

    public NativeShare SetText(string text)
    {
        m_Text = text;
        return this;
    }

    public void Share()
    {
        Debug.Log("share: " + m_Subject + " | " + m_Text);
    }
}
