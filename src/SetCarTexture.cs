/*
 * Keeps car parts and GUI sprites matched to the school of the driver returned by
 * MTalentScout.getInstance().getDriver(). Each instance joins a static list on Awake and leaves it
 * on OnDestroy, so refreshAll can run refresh on all of them. refresh picks one mode per instance.
 * The muso and alettone modes show or hide the object by pairing its own school with the driver's,
 * then apply a body texture. The two sprite flags instead set a UISprite name. The loaded texture
 * is cached in a static field that all instances share.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using common.model;

public class SetCarTexture : MonoBehaviour
{
    private static List<SetCarTexture> instances = new List<SetCarTexture>();
    /// <summary>
    /// Shared cache; while it is null, the next loadCarTexture call on an active object loads it
    /// from Resources.
    /// </summary>
    private static Texture carTexture = null;
    /// <summary>
    /// School the cache belongs to; it starts at Tiger, so a first refresh for any other school
    /// clears the cache.
    /// </summary>
    private static MDriver.Schools actualSchool = MDriver.Schools.Tiger;

    /// <summary>
    /// This piece's own school, compared with the driver's school only in the muso and alettone
    /// modes.
    /// </summary>
    public MDriver.Schools school;
    /// <summary>
    /// The mode flags are checked in the order muso, alettone, guiDriverSprite, guiCarSprite, and
    /// the first one set wins.
    /// </summary>
    public bool muso = false;
    public bool alettone = false;
    public bool guiDriverSprite = false;
    public bool guiCarSprite = false;

    public static void refreshAll()
    {
        foreach (SetCarTexture instance in instances) {
            instance.refresh();
        }
    }

    void Awake()
    {
        instances.Add(this);
        this.refresh();
    }

    void OnDestroy()
    {
        instances.Remove(this);
        // Clearing the shared cache makes the next loadCarTexture call on an active object, on any
        // instance, load the texture again.
        SetCarTexture.carTexture = null;
    }

    SetCarTexture refresh()
    {
        // A school change drops the cached texture, because the texture path is built from the
        // school number.
        if (SetCarTexture.actualSchool != MTalentScout.getInstance().getDriver().School) {
            SetCarTexture.actualSchool = MTalentScout.getInstance().getDriver().School;
            SetCarTexture.carTexture = null;
        }

        if (muso) {
            this.musoDo();
        } else if (alettone) {
            this.alettoneDo();
        } else if (this.GetComponent<UISprite>() != null) {
            if (guiDriverSprite) {
                this.guiDriverSpriteDo();
            } else if (guiCarSprite) {
                this.guiCarSpriteDo();
            }
        }
        return this;
    }

    SetCarTexture musoDo()
    {
        MDriver.Schools m = MTalentScout.getInstance().getDriver().School;
        // Hidden first; only a matching school pair below shows the object again.
        this.gameObject.SetActive(false);

        // Dragon and Jaguar form one pair, Tiger and Eagle the other. For example, school Jaguar
        // with driver Dragon is shown, but with driver Eagle it stays hidden.
        switch (this.school) {
            case MDriver.Schools.Dragon:
            case MDriver.Schools.Jaguar:
                if (m == MDriver.Schools.Dragon || m == MDriver.Schools.Jaguar) { this.gameObject.SetActive(true); }
                break;
            case MDriver.Schools.Tiger:
            case MDriver.Schools.Eagle:
                if (m == MDriver.Schools.Eagle || m == MDriver.Schools.Tiger) { this.gameObject.SetActive(true); }
                break;
        }
        // Called after the visibility switch, because loadCarTexture only acts on an object that
        // is now active.
        this.loadCarTexture();
        return this;
    }

    SetCarTexture alettoneDo()
    {
        MDriver.Schools m = MTalentScout.getInstance().getDriver().School;
        this.gameObject.SetActive(false);

        // The pairs here differ from musoDo: Dragon with Eagle, and Tiger with Jaguar. For
        // example, school Tiger is shown for driver Jaguar but not for driver Dragon.
        switch (this.school) {
            case MDriver.Schools.Dragon:
            case MDriver.Schools.Eagle:
                if (m == MDriver.Schools.Dragon || m == MDriver.Schools.Eagle) { this.gameObject.SetActive(true); }
                break;
            case MDriver.Schools.Tiger:
            case MDriver.Schools.Jaguar:
                if (m == MDriver.Schools.Jaguar || m == MDriver.Schools.Tiger) { this.gameObject.SetActive(true); }
                break;
        }
        this.loadCarTexture();
        return this;
    }

    SetCarTexture loadCarTexture()
    {
        // activeSelf ignores parents, so an object switched on above gets the texture even under
        // an inactive parent.
        if (this.gameObject.activeSelf) {
            if (SetCarTexture.carTexture == null) {
                // The path uses the school's integer value; a school whose value is 2 loads
                // Textures/Cars/body_2.
                string matFileName =  "Textures/Cars/body_" + ((int)MTalentScout.getInstance().getDriver().School);
                // The as cast leaves the cache null when nothing loads, so a later call tries
                // again.
                SetCarTexture.carTexture = Resources.Load(matFileName, typeof(Texture)) as Texture;
            }
            // Only the first material's main texture is replaced.
            this.renderer.materials[0].mainTexture = SetCarTexture.carTexture;
        }
        return this;
    }

    SetCarTexture guiDriverSpriteDo()
    {
        MDriver.Schools m = MTalentScout.getInstance().getDriver().School;

        // The sprite name is the lowercased school name; for example, Tiger gives head-tiger.
        this.GetComponent<UISprite>().spriteName = "head-"+ m.ToString().ToLower();

        return this;
    }

    SetCarTexture guiCarSpriteDo()
    {
        MDriver.Schools m = MTalentScout.getInstance().getDriver().School;

        // For example, Eagle gives icon-car-eagle.
        this.GetComponent<UISprite>().spriteName = "icon-car-"+ m.ToString().ToLower();

        return this;
    }

}
