// mainmateriala, mainmaterialb 共用: App 交给这些页面的内容
function closeOpenShare(value) { cuiShow('closeOpenShare', value); }
function showHiddenBigImg(value) { cuiShow('showHiddenBigImg', value); }
function showMainMaterialMsg(value) { cuiShow('showMainMaterialMsg', value); }
function showMaterialLikeMsg(value) { cuiShow('showMaterialLikeMsg', value); }
