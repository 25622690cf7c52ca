/*
 * Builds a tank's visible model from an evolution tree and a paint table. init stores the series
 * and paint, hooks level-ups only for the local player, and applies the model for the starting
 * level. After that, changeFitLevel rebuilds only when the level maps to a set with a different
 * requireLevel. A rebuild replaces the head and body prefabs, carries the weapon mount across,
 * paints both and may flash an evolution effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ModelSetuper : MonoBehaviour {
    public ModelEvolutionTree evolutionTree;
    public PaintingDB paintingDB;
    public GameObject head;
    public GameObject body;
    public Transform evolutionAnim;

    internal int lastModelSetLevel { get; private set; }
    internal int seriesId { get; private set; }
    internal int paintId { get; private set; }
    public System.Action<int> onModelChange = (l) => { };



    private void Awake() {
        // Any model set whose requireLevel differs from this value is applied on the first
        // changeFitLevel.
        lastModelSetLevel = -99999;
    }

    internal void init(TDSTK.UnitPlayer player, int seriesId, int paintId, int level) {
        if (TDSTK.TDSUtility.getUnitType(player) == TDSTK.UnitType.SelfPlayer)
            player.addOnLevelUpCb(onLevelUp);
        this.paintId = paintId;
        this.seriesId = seriesId;
        changeFitLevel(level);
    }


    private void onLevelUp(int level) {
        changeFitLevel(level);
    }

    public void changeFitLevel(int level) {
        ModelSet ms = evolutionTree.get(seriesId, level);
        // If levels 3 and 4 both map to a set with requireLevel 3, going from 3 to 4 rebuilds
        // nothing; a null set is ignored.
        if (ms != null && ms.requireLevel != lastModelSetLevel) {
            lastModelSetLevel = ms.requireLevel;

            onModelChange(level);
            change(ms);
        }
    }


    /// <summary>
    /// Unlike changeFitLevel, this applies the set without the requireLevel check and leaves
    /// lastModelSetLevel unchanged.
    /// </summary>
    public void change(int seriesId, int paintId, int level) {
        this.seriesId = seriesId;
        this.paintId = paintId;
        ModelSet ms = evolutionTree.get(seriesId, level);
        if (ms != null) {
            change(ms);
        }
    }

    /// <summary>
    /// Describes a random model as an index into the tree plus a random paint id;
    /// change(ModelBundle) turns it back into a model.
    /// </summary>
    public ModelBundle getRandom() {
        ModelBundle mb = new ModelBundle();
        ModelSet ms = evolutionTree.random();

        mb.mIdx = evolutionTree.getIndex(ms);
        mb.paintId = paintingDB.randomPaintId(ModeConfigs.i().config.fakePlayerUseVisblePaiting);
        return mb;
    }


    internal void change(ModelBundle mb) {
        ModelSet ms = evolutionTree.get(mb.mIdx);
        change(ms, mb.paintId);
    }


    public void change(ModelSet ms, int pid = -1) {
        // A negative pid keeps the current paintId.
        if (pid >= 0)
            paintId = pid;

        if (evolutionAnim != null)
            StartCoroutine(flashEvolutionAnim());
        changeHead(ms.turret);
        changeBody(ms.body);
    }

    IEnumerator flashEvolutionAnim() {
        Transform nt = Instantiate(evolutionAnim, Vector3.zero, Quaternion.identity);
        nt.parent = transform;
        nt.localPosition = new Vector3(0, 1, 0);
        yield return new WaitForSeconds(1.3f);
        Destroy(nt.gameObject);
    }

    private void changeHead(GameObject prefab) {
        Transform oldHeadParent = head.transform.parent;
        // The weapon mount is moved under this object first, so destroying the old head does not
        // take it along; it is then reattached to the new head.
        Transform mount = GlobalMethod.getComponentByName<Transform>(head, "WeaponMount");

        if (mount != null) {
            mount.parent = this.transform;
        }

        Quaternion localQuaternion = head.transform.localRotation;
        Destroy(this.head);
        head = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        head.transform.parent = oldHeadParent;
        // The height comes from the prefab's own authored position; x and z are zeroed under the
        // parent.
        head.transform.localPosition = new Vector3(0, prefab.transform.position.y, 0);
        head.transform.localRotation = localQuaternion;

        if (mount != null) {
            mount.parent = head.transform;
        }
        setMaterials(head, paintId);
    }


    private void changeBody(GameObject prefab) {
        Quaternion localQuaternion = body.transform.localRotation;
        Destroy(this.body);
        body = Instantiate(prefab, Vector3.zero, Quaternion.identity);
        body.transform.parent = this.transform;
        body.transform.localPosition = new Vector3(0, prefab.transform.position.y, 0);
        body.transform.localRotation = localQuaternion;

        setMaterials(body, paintId);
    }


    private void setMaterials(GameObject go, int paintId) {
        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        Material m = paintingDB.get(paintId);
        // Replaces every material slot with the single paint material; the new root must carry a
        // MeshRenderer.
        mr.materials = new Material[]{
                    m
                }
        ;
    }
}
