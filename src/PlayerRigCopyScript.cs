/*
 * Moves a player rig's setup from an old model onto a new one. Components and public fields are
 * copied, and renderer children are matched by name. Camera, weapon bullet sources, aiming points
 * and knife collider objects are moved from the old hierarchy onto bones of the new one.
 * References held by player scripts are then redirected to same-named objects under the new model.
 * The old and new models must share child and bone names, because nearly every lookup is by name
 * through a depth-first search.
 */
using UnityEngine;
using System.Reflection;

public class PlayerRigCopyScript : MonoBehaviour
{
    public GameObject sourceOldPlayerModel;
    public GameObject destinationNewPlayerModel;

    /// <summary>
    /// Reuses a component of the same type on the target, or adds one, and then overwrites its
    /// public fields with the source values. Public properties are not copied by the field loop, so
    /// for a Transform the world position and rotation are set explicitly afterwards.
    /// </summary>
    public void CopyComponent(Component oldComponent, GameObject newGameObject)
    {
        //Check if exists
        Component existingComponent = newGameObject.GetComponent(oldComponent.GetType());
        if (existingComponent == null)
        {
            existingComponent = newGameObject.AddComponent(oldComponent.GetType());
        }

        FieldInfo[] fields = oldComponent.GetType().GetFields();
        foreach (var field in fields)
        {
            field.SetValue(existingComponent, field.GetValue(oldComponent));
        }

        //Recreate missing physical properties
        if (oldComponent as Transform)
        {
            (existingComponent as Transform).position = (oldComponent as Transform).position;
            (existingComponent as Transform).rotation = (oldComponent as Transform).rotation;
        }
    }

    /// <summary>
    /// Order matters: renderer children and root bones are matched first, then old objects are
    /// reparented into the new skeleton, and only then are the player scripts' references switched
    /// to the new hierarchy.
    /// </summary>
    public void CopyModel()
    {
        //Copy part of a model
        CopyComponent(sourceOldPlayerModel.GetComponent<Animation>(), destinationNewPlayerModel);
        CopyComponent(sourceOldPlayerModel.GetComponent<AnimationStateController>(), destinationNewPlayerModel);

        //Copy rest parts of a model
        for (int i = 0, iCnt = sourceOldPlayerModel.transform.childCount; i < iCnt; i++)
        {
            Transform oldChild = sourceOldPlayerModel.transform.GetChild(i);
            Renderer oldChildRenderer = oldChild.GetComponent<Renderer>();
            // Transform.Find with a plain name looks only at direct children, so a renderer child
            // must sit at the same level in both models.
            Transform desChild = destinationNewPlayerModel.transform.Find(oldChild.name);

            if (oldChildRenderer && desChild)
            {
                CopyComponent(oldChild, desChild.gameObject);
                // The old shared material is assigned to the new renderer's material property,
                // together with the old tag and layer.
                desChild.GetComponent<Renderer>().material = oldChild.GetComponent<Renderer>().sharedMaterial;
                desChild.tag = oldChild.tag;
                desChild.gameObject.layer = oldChild.gameObject.layer;
            }

            SkinnedMeshRenderer oldChildSkinRenderer = oldChild.GetComponent<SkinnedMeshRenderer>();

            if (oldChildSkinRenderer != null)
            {
                // The root bone is looked up by name anywhere under the new model, so skinning
                // uses the new skeleton's bones and not the old ones.
                desChild.GetComponent<SkinnedMeshRenderer>().rootBone = FindRecursively(destinationNewPlayerModel.transform, oldChildSkinRenderer.rootBone.name);
                
            }
        }


        Transform s = sourceOldPlayerModel.transform; //source
        Transform d = destinationNewPlayerModel.transform; //destination

        // Copy CamerasContainer

        Transform oldContainer = FindRecursively(s, "CamerasContainer");
        // Setting parent moves the whole old camera container under the new head bone, keeping its
        // world position; nothing is duplicated.
        Transform newContainer = FindRecursively(d, "Base HumanHead");
        oldContainer.parent = newContainer;

        //copy arms and weapons bullet sources

        CopyWeapon(s, d, "ak-47", "AK_Bone03");
        CopyWeapon(s, d, "desert_eagle", "M9_Bone03");
        CopyWeapon(s, d, "m9", "M9_Bone03");
        CopyWeapon(s, d, "glock", "M9_Bone03");
        CopyWeapon(s, d, "m16", "m16 1");
        CopyWeapon(s, d, "m249", "m249_bone");
        CopyWeapon(s, d, "m60", "m249_bone");
         CopyWeapon(s, d, "mk11", "mk11_bone");
        CopyWeapon(s, d, "hk_mp5", "mp5");
        CopyWeapon(s, d, "spas-12", "spas-12 1");
        CopyWeapon(s, d, "dao12", "dao12_bone");
        CopyWeapon(s, d, "f2000", "f2000_1");
        CopyWeapon(s, d, "p90", "p90_1");
        CopyWeapon(s, d, "uts_15", "uts_15_1");
        CopyWeapon(s, d, "minigun", "minigun 1");
        CopyWeapon(s, d, "pkm", "pkm_bone");
        CopyWeapon(s, d, "fnFal", "fnFal_bone");
        CopyWeapon(s, d, "hkg36", "hkg36_bone");
        CopyWeapon(s, d, "Magnum044", "magnum44_bone");
        CopyWeapon(s, d, "PP2000", "PP2000_bone");
        CopyWeapon(s, d, "ump", "ump_bone");
        CopyWeapon(s, d, "uzi", "uzi_bone");
        CopyWeapon(s, d, "aug", "aug_bone");
        CopyWeapon(s, d, "krissVector", "krissVector_bone");
        CopyWeapon(s, d, "mg3", "mg3_bone");
        CopyWeapon(s, d, "scar", "scar_bone");
        CopyWeapon(s, d, "tavor", "tavor_bone");
        CopyWeapon(s, d, "usas12", "usas12_bone");

        //rotating cannon script for minigun
        var minigunController = d.Find("minigun").gameObject.AddComponent<MinigunController>();
        minigunController.minigunCanon = FindRecursively(d, "minigun 1").Find("minigun_rotate");


        //half baked copy of a knife collider
        Transform knifeColliderOld = FindRecursively(s, "KnifeCollider");
        Transform neckBone = FindRecursively(d, "Granade_Bone");
        knifeColliderOld.parent = neckBone;




        // SET INNER SCRIPTS NEW TARGETS
        var playerContainerGO = GameObject.Find("Player container");
        var playerWeapon = playerContainerGO.GetComponent<PlayerWeapon>();
        playerWeapon.SetPlayerBody(destinationNewPlayerModel);

            //coreCameras!! or CameraControllerInitializer
        var playerCoreCameras = playerContainerGO.GetComponent<CameraControllerInitializer>();
        playerCoreCameras.PlayerBody = destinationNewPlayerModel;

        // Get Weapons
        PlayerWeapon oldPlayerWeapon = s.transform.parent.GetComponent<PlayerWeapon>();
        WeaponSkinEquipper oldWeaponEquipper = s.transform.parent.GetComponent<WeaponSkinEquipper>();

        // Make an old player weapon references to point a new game objects
        oldPlayerWeapon.grenadeBone = FindRecursively(d, oldPlayerWeapon.grenadeBone.name).gameObject;
        oldPlayerWeapon.syringeRenderer = FindRecursively(d, oldPlayerWeapon.syringeRenderer.name).gameObject;
        oldPlayerWeapon.knifeRenderer = FindRecursively(d, oldPlayerWeapon.knifeRenderer.name).gameObject;
        oldPlayerWeapon.knifeCollider = FindRecursively(d, oldPlayerWeapon.knifeCollider.name).gameObject;
        for (int i = 0; i < oldWeaponEquipper.go_weapons.Length; i++)
        {
            oldWeaponEquipper.go_weapons[i] = FindRecursively(d, oldWeaponEquipper.go_weapons[i].gameObject.name).gameObject;
        }
    }

    // Copies a new weapon bullet source
    void CopyWeapon(Transform src, Transform dst, string weaponKey, string boneName)
    {
        Transform oldSource = FindRecursively(src, weaponKey + "_bulletSource");
        Transform oldSourceZoom = FindRecursively(src, weaponKey + "_bulletSourceZoom");
        Transform newBone = FindRecursively(dst, boneName);
        var aimingComponent = FindRecursively(src, weaponKey + "_aiming");

        oldSource.parent = newBone;
        oldSourceZoom.parent = newBone;

        if (aimingComponent != null)
        {
            aimingComponent.parent = newBone;
        }
    }

    // **** ENUMERATES ***
    Transform FindRecursively(Transform parent, string searchedName)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform child = parent.GetChild(i);
            if (child.name == searchedName)
            {
                return child;
            }

            Transform target = FindRecursively(child, searchedName);

            if (target != null)
            {
                return target;
            }
        }

        // No target found across all children
        return null;
    }
}
