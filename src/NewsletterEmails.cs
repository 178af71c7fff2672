using System.IO;
using UnityEngine;

public class NewsletterEmails : MonoBehaviour {

    /// <summary>
    /// Any string holding both '@' and '.' in any place is accepted. A null email throws. Each
    /// address is stored on its own line.
    /// </summary>
    public void AddEmailToNewsLetter (string email) {
        if (email.Contains("@") && email.Contains(".")) {
            if (File.Exists("emails.txt")) {
                File.AppendAllText("emails.txt", email + System.Environment.NewLine);
            }
            else {
                File.WriteAllText("emails.txt", email + System.Environment.NewLine);
            }
        }
    }
}
