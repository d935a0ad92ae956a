/*
 * The five cookie categories as an enum; each member's StringValue attribute holds the matching
 * ElteToCategories id, which the HTML helper reads by reflection.
 */
using ElteTo.Optimizely.Attributes.Enums;

 namespace ElteTo.Optimizely.Models
 {
     public enum ElteToCategoryTypes
     {
         [StringValue(ElteToCategories.NECESSARY)]
         NECESSARY,
         [StringValue(ElteToCategories.FUNCTIONAL)]
         FUNCTIONAL,
         [StringValue(ElteToCategories.STATISTIC)]
         STATISTIC,
         [StringValue(ElteToCategories.MARKETING)]
         MARKETING,
         [StringValue(ElteToCategories.MISC)]
         MISC
     }
 }
