/*
 * Static helpers used across the game: a DES string cipher keyed from a SHA-1 hex digest, hex
 * formatting, x/z plane conversions and a boundary test, input snapping, unit classification,
 * attribute checks, child lookup by name and nickname lookup. encryptBase64 and decryptBase64
 * derive the key the same way from skey, so text only round-trips when both calls use the same
 * skey.
 */
using System.Collections.Generic;
using UnityEngine;



public class GlobalMethod {

    public static string encryptBase64(string skey, string source) {
        // The salted skey hashes to 40 lowercase hex characters (20 SHA-1 bytes); the first 8,
        // read as ASCII, give exactly the 8-byte key DES requires.
        string key2 = SHA1HashStringForUTF8String("SECURITY_KEY_PLACEHOLDER" + skey);
        string key = key2.Substring(0, 8); //left of key
        //init encryptor
        System.Security.Cryptography.DESCryptoServiceProvider DES = new System.Security.Cryptography.DESCryptoServiceProvider();

        //give key and initialize vector
        byte[] byKey = System.Text.ASCIIEncoding.ASCII.GetBytes(key);
        // This IV must match the one in decryptBase64 byte for byte, or the first decrypted block
        // comes out wrong.
        byte[] byIV = System.Text.ASCIIEncoding.ASCII.GetBytes("87654321");

        //encode source
        byte[] inputByteArray = System.Text.Encoding.UTF8.GetBytes(source);

        DES.Key = byKey;
        DES.IV = byIV;

        string rtn = string.Empty;
        using (System.IO.MemoryStream msEncrypt = new System.IO.MemoryStream()) {

            using (System.Security.Cryptography.CryptoStream csEncrypt = new System.Security.Cryptography.CryptoStream(msEncrypt, DES.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write)) {
                csEncrypt.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock writes the padded last block into msEncrypt; reading the array
                // before it would lose the tail of the ciphertext.
                csEncrypt.FlushFinalBlock();
                rtn = System.Convert.ToBase64String(msEncrypt.ToArray());//encodedstring
            }
        }
        return rtn;
    }

    /// <summary>
    /// Reverses encryptBase64: the Base64 text is decoded, written through a DES decryptor into a
    /// memory stream, and the result is read back as UTF-8. Malformed Base64 makes
    /// Convert.FromBase64String throw FormatException before any decryption runs.
    /// </summary>
    public static string decryptBase64(string skey, string encrypt) {
        string key2 = SHA1HashStringForUTF8String("SECURITY_KEY_PLACEHOLDER" + skey);
        string key = key2.Substring(0, 8);//left of key

        //init decryptor
        System.Security.Cryptography.DESCryptoServiceProvider DES = new System.Security.Cryptography.DESCryptoServiceProvider();

        //give key and ini vector
        byte[] byKey = System.Text.ASCIIEncoding.ASCII.GetBytes(key);
        byte[] byIV = System.Text.ASCIIEncoding.ASCII.GetBytes("87654321");

        DES.Key = byKey;
        DES.IV = byIV;

        //decode string
        byte[] strByteArr = System.Convert.FromBase64String(encrypt);

        //decode strings

        using (System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream()) {
            using (System.Security.Cryptography.CryptoStream csDecrypt = new System.Security.Cryptography.CryptoStream(msDecrypt, DES.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write)) {
                csDecrypt.Write(strByteArr, 0, strByteArr.Length);
                // FlushFinalBlock handles the last block and strips its padding, so the bytes read
                // back have the original plaintext length.
                csDecrypt.FlushFinalBlock();
                return System.Text.Encoding.UTF8.GetString(msDecrypt.ToArray());
            }
        }
    }



    public static string SHA1HashStringForUTF8String(string s) {
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);

        var sha1 = System.Security.Cryptography.SHA1.Create();
        byte[] hashBytes = sha1.ComputeHash(bytes);

        return HexStringFromBytes(hashBytes);
    }


    /// Convert an array of bytes to a string of hex digits
    public static string HexStringFromBytes(byte[] bytes) {
        var sb = new System.Text.StringBuilder();
        foreach (byte b in bytes) {
            // "x2" gives two lowercase digits per byte with a leading zero, so 10 becomes "0a" and
            // the output is always twice the input length; an empty array gives an empty string.
            var hex = b.ToString("x2");
            sb.Append(hex);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Expects a point already flattened to (x, z), for example by convert2D; the Rect's y axis
    /// carries world z from the local player's min and max positions.
    /// </summary>
    public static bool containsBoundary(Vector2 v) {
        TDSTK.UnitPlayer up = TDSTK.GameControl.GetPlayer();
        return Rect.MinMaxRect(up.minPosX, up.minPosZ, up.maxPosX, up.maxPosZ).Contains(v);
    }

    /// <summary>
    /// Drops the height: world (1, 5, 3) becomes (1, 3), and convert3D with y = 5 rebuilds (1, 5,
    /// 3).
    /// </summary>
    public static Vector2 convert2D(Vector3 v3) {
        return new Vector2(v3.x, v3.z);
    }
    public static Vector3 convert3D(Vector2 v2, float y) {
        return new Vector3(v2.x, y, v2.y);
    }


    /// <summary>
    /// The local player always counts; an opponent counts only when it has no AiFakePlayer
    /// component; every other unit type is rejected.
    /// </summary>
    public static bool isRealPlayer(TDSTK.Unit u) {
        TDSTK.UnitType type = TDSTK.TDSUtility.getUnitType(u);
        if (type == TDSTK.UnitType.SelfPlayer)
            return true;
        if (type == TDSTK.UnitType.OpponentPlayer && u.GetComponent<AiFakePlayer>() == null)
            return true;
        return false;
    }


    public static Vector2 fitWasdMove(Vector2 v2) {
        return new Vector2(fitWasdValue(v2.x), fitWasdValue(v2.y));
    }


    /// <summary>
    /// Snaps an axis value to -1, 0 or 1 with a dead zone: 0.3 gives 1, -0.2 gives -1, and anything
    /// from -0.05 to 0.05 inclusive gives 0.
    /// </summary>
    public static float fitWasdValue(float fv) {
        if (fv > 0.05f) {
            return 1;
        }
        else if (fv < -0.05f) {
            return -1;
        }
        return 0;
    }


    /// <summary>
    /// True only if every level lies between 0 and that attribute's configured max for weaponId,
    /// both inclusive; an empty dictionary passes.
    /// </summary>
    public static bool reasonAttrMax(int weaponId, Dictionary<AttrType, int> attr) {
        foreach (AttrType type in attr.Keys) {
            if (attr[type] > AttrLevelTable.getInstance().getAttrConfig(weaponId, type).max || attr[type] < 0)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Searches root and all its descendants, inactive ones included, and stops at the first
    /// transform with a matching name; if that object lacks T the result is null even when a later
    /// match has it.
    /// </summary>
    public static T getComponentByName<T>(GameObject root, string name) where T : Component {
        foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) {
            if (t.name == name)
                return t.GetComponent<T>();
        }
        return null;
    }

    public static string getNickname(TDSTK.UnitPlayer up) {
        TDSTK.UnitType type = TDSTK.TDSUtility.getUnitType(up);
        if (type == TDSTK.UnitType.SelfPlayer)
            return GameManager.getInstance().localTank.nickname;
        else if (type == TDSTK.UnitType.OpponentPlayer)
            return up.GetComponent<RemoteTank>().nickname;
        else if (type == TDSTK.UnitType.FakePlayer)
            return up.GetComponent<AiFakePlayer>().nickname;
        return string.Empty;
    }
}
