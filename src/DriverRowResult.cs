/*
 * Fills one result row with the driver's name, time, user and nation flag, and marks it when it is
 * the current user.
 */
using UnityEngine;

public class DriverRowResult : FinderBaseClass {
    public void initData(string name, string time, string user, string nation, bool current, bool is1VS1 = false) {
        getLabel("NameLabel").text = name;
        getLabel("TimeLabel").text = time;
        getLabel("UserLabel").text = user;
        // Loads Resources/flags/flag-<nation>; an unknown nation yields a null texture.
        getTexture("Flag").mainTexture = Resources.Load<Texture2D>("flags/flag-" + nation);
        getSprite("BgSprite").gameObject.SetActive(!current);
        getSprite("CurrentUserSprite").gameObject.SetActive(current);

        // In 1-vs-1 results the points label and the right header background are hidden.
        if (is1VS1) {
            getLabel("ptLabel").enabled = false;
            getSprite("Sprite (bg_head_right)").enabled = false;
        }
    }
}
