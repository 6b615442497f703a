/*
 * Manages the traits attached to a process and, when the type declares any, routes every lifecycle
 * event to the shared trait code. The trait storage lives in one field that the framework reaches
 * by reference.
 */
using System;
using System.Collections.Generic;
using Ragtime;
using Ragtime.RefObject;

namespace Ragtime.BusinessAnalisys
{
    public partial class BusinessProcess
    {       
        private Ragtime.RefObject.Traits ΞTraits;

        public T GetTrait<T>( bool create = false ) where T : ITrait => ΞTraits.Get<T>( this, create, false );

        public IEnumerable<ITrait> GetTraits() => ΞTraits.GetActive( this );

        public void SetTrait<T>( T value ) where T : ITrait => ΞTraits.Set( this, value );

        public void RemoveTrait<T>() => ΞTraits.Remove<T>();

        /// <summary>
        /// This returns a ref to the field, so framework code can update the trait storage in
        /// place.
        /// </summary>
        ref Ragtime.RefObject.Traits IRefObject.Traits => ref ΞTraits;

        /// <summary>
        /// Registers a per-trait query handler keyed by BusinessProcess and T.
        /// </summary>
        public static void OnQueryTrait<T>( Func<BusinessProcess, T> handler ) where T : ITrait =>
            Ragtime.RefObject.Traits.SetQueryTraitHandle( typeof( BusinessProcess ), typeof( T ), a => handler( a as BusinessProcess ) );

        [Runtime.Init]
        public static void ΞTraitsInitΞ()
        {
            var type = typeof( BusinessProcess );
            // With no trait declared for the type, no handlers are wired at all.
            if( !Trait.Exists( type ) ) return;
            // All traits are loaded while Ref still identifies the source, before MakeNew clears
            // it.
            BeforeMakeNew += e => e.ΞTraits.GetAll( e, true );
            OnMakeNew += ( owner, sourceRef ) => Trait.CodeHelper.MakeNew( owner, sourceRef );
            OnComplete += owner => Trait.CodeHelper.Complete( owner );
            OnCalculate += ( owner, sources, result ) => Trait.CodeHelper.Calculate( owner, sources, result );
            OnValidate += ( owner, getOld, getDiff ) => Trait.CodeHelper.Validate( owner );
            OnApplyRules += owner => Trait.CodeHelper.ApplyRules( owner );
            BeforeStore += owner => Trait.CodeHelper.BeforeStore( owner );
            AfterStore += owner => Trait.CodeHelper.Store( owner );
            // Delete handlers get the type and ref, because the record row may no longer exist.
            BeforeDelete += ( ownerRef, getOld ) => Trait.CodeHelper.BeforeDelete( type, ownerRef, getOld );
            AfterDelete += ( ownerRef, getOld ) => Trait.CodeHelper.Delete( type, ownerRef, getOld );
            BeforeKill += owner => Trait.CodeHelper.BeforeKill( owner );
            AfterKill += owner => Trait.CodeHelper.AfterKill( owner );
            BeforeRevive += owner => Trait.CodeHelper.BeforeRevive( owner );
            AfterRevive += owner => Trait.CodeHelper.AfterRevive( owner );
        }
    }
}
